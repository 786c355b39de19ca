using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Documents;

namespace MelleTra
{
    /// <summary> DataGridRow Drag Adorner </summary>
    public class CardDragAdorner : Adorner
    {
        /// <summary> ContentPresenter that holds the visual </summary>
        private ContentPresenter contentPresenter;

        /// <summary> Offset of the visual from the Left of Adoner </summary>
        private double left;

        /// <summary> Offset of the visual from the Top of Adoner </summary>
        private double top;

        /// <summary> Adorner Layer in which the adorner resides </summary>
        private AdornerLayer adornerLayer;

        /// <summary> Constructor of the CardDragAdorner </summary>
        /// <param name="dragSourceRow"> Source DataGridRow </param>
        /// <param name="adornedElement"> Parent UIElement/Window </param>
        /// <param name="adornerLayer"> AdornerLayer in which the Adorner should reside </param>
        public CardDragAdorner(DataGridRow dragSourceRow, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement)
        {
            this.adornerLayer = adornerLayer;

            // Create DataGridRow using VisualBrush
            var visual = new VisualBrush(dragSourceRow);
            // The VisualBrush keeps drawing the live row rather than a snapshot. The size comes
            // from the row's current layout, so a row that has not been laid out gives a 0×0
            // image.
            var rectangle = new Rectangle();
            rectangle.Width = dragSourceRow.ActualWidth;
            rectangle.Height = dragSourceRow.ActualHeight;
            rectangle.Fill = visual;

            // Initialize ContentPresenter with the rectangle that is same as DataGridRow
            this.contentPresenter = new ContentPresenter();
            this.contentPresenter.Content = rectangle;
            // Slightly transparent so the content under the dragged row stays visible.
            this.contentPresenter.Opacity = 0.9;

            // Add this Adorner to the AdornerLayer
            this.adornerLayer.Add(this);
        }

        /// <summary> Set the location of the Visual when dragged </summary>
        /// <param name="left"> Left Margin </param>
        /// <param name="top"> Top Margin </param>
        public void SetPosition(double left, double top)
        {
            this.left = left;
            this.top = top;

            // Update makes the layer ask GetDesiredTransform again; without it the image stays
            // where it was while the pointer moves.
            if (this.adornerLayer != null)
            {
                this.adornerLayer.Update(this.AdornedElement);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Allow the Adorner ContentPresenter to Measure
            this.contentPresenter.Measure(constraint);
            return this.contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Allow the Adorner ContentPresenter to Arrange
            this.contentPresenter.Arrange(new Rect(finalSize));
            // The presenter is always arranged at the origin. Movement comes only from the
            // transform in GetDesiredTransform.
            return finalSize;
        }

        /// <summary>
        /// The index is ignored, which only works because VisualChildrenCount is always 1.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            // Return the ContentPresenter as the only Visual child
            return this.contentPresenter;
        }

        protected override int VisualChildrenCount
        {
            // return 1 as the only visual child is ContentPresenter
            get { return 1; }
        }

        /// <summary> Override GetDesiredTransform protected GeneralTransform GetDesiredTransform(GeneralTransform transform)
        /// to set the Offset property as required for translating visual </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();

            result.Children.Add(base.GetDesiredTransform(transform));
            // The offset is added after the base transform. For example, SetPosition(10, 20) draws
            // the image 10 right and 20 down from where the adorned element would place it.
            result.Children.Add(new TranslateTransform(this.left, this.top));

            return result;
        }

        /// <summary> Detach the Adorner from the Adorner Layer </summary>
        public void Detach()
        {
            // Call this when the drag ends, or the image stays in the layer.
            this.adornerLayer.Remove(this);
        }
    }
}
