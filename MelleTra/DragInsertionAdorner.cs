using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace MelleTra
{
    /// <summary> Line drawn above or below the DataGridRow where a dragged card would be inserted </summary>
    public class DragInsertionAdorner : Adorner
    {
        /// <summary> Pen of the insertion line </summary>
        private static Pen pen = new Pen(Brushes.Black, 2);

        /// <summary> Adorner Layer in which the adorner resides </summary>
        private AdornerLayer adornerLayer;

        /// <summary> True draws the line above the row, false below it </summary>
        public bool IsInFirstHalf { get; set; }

        /// <summary> Constructor of the DragInsertionAdorner </summary>
        /// <param name="isInFirstHalf"> Whether the line goes above the row </param>
        /// <param name="adornedElement"> Target DataGridRow </param>
        /// <param name="adornerLayer"> AdornerLayer in which the Adorner should reside </param>
        public DragInsertionAdorner(bool isInFirstHalf, UIElement adornedElement, AdornerLayer adornerLayer)
            : base(adornedElement)
        {
            this.IsInFirstHalf = isInFirstHalf;
            this.adornerLayer = adornerLayer;
            // The line must not hide the row under the pointer from the drag hit testing.
            this.IsHitTestVisible = false;
            this.adornerLayer.Add(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double y = this.IsInFirstHalf ? 0 : this.AdornedElement.RenderSize.Height;
            drawingContext.DrawLine(pen, new Point(0, y), new Point(this.AdornedElement.RenderSize.Width, y));
        }

        /// <summary> Detach the Adorner from the Adorner Layer </summary>
        public void Detach()
        {
            this.adornerLayer.Remove(this);
        }
    }
}
