namespace MelleTra.CoverFlowAnimations {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using MelleTra.CoverFlowAnimations.ViewStates;
    using MelleTra.ListBoxControl;

    /// <summary>
    /// Items panel of the flashcard list box that shows each card as a 3D model, its front on one
    /// face and its back on the other, placed by the motions of the current view state. The cards
    /// stay its children for layout, but only the 3D viewport is drawn.
    /// </summary>
    public class ElementFlow : Panel {
        private static readonly Size CardSize = new Size(400, 300);
        private static readonly TimeSpan MoveDuration = TimeSpan.FromSeconds(0.3);

        public static readonly DependencyProperty FrontItemGapProperty = DependencyProperty.Register(
            "FrontItemGap", typeof(double), typeof(ElementFlow), new PropertyMetadata(6.0, OnLayoutChanged));

        public static readonly DependencyProperty PopoutDistanceProperty = DependencyProperty.Register(
            "PopoutDistance", typeof(double), typeof(ElementFlow), new PropertyMetadata(4.5, OnLayoutChanged));

        public static readonly DependencyProperty TiltAngleProperty = DependencyProperty.Register(
            "TiltAngle", typeof(double), typeof(ElementFlow), new PropertyMetadata(45.0, OnLayoutChanged));

        public static readonly DependencyProperty ItemGapProperty = DependencyProperty.Register(
            "ItemGap", typeof(double), typeof(ElementFlow), new PropertyMetadata(0.6, OnLayoutChanged));

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            "SelectedIndex", typeof(int), typeof(ElementFlow), new PropertyMetadata(0, OnSelectedIndexChanged));

        public static readonly DependencyProperty IsSelectedCardFrontForwardProperty = DependencyProperty.Register(
            "IsSelectedCardFrontForward", typeof(bool), typeof(ElementFlow), new PropertyMetadata(true, OnSelectedCardFrontChanged));

        private Viewport3D viewport = new Viewport3D();
        private ModelVisual3D cardModels = new ModelVisual3D();
        private MeshGeometry3D cardMesh = new MeshGeometry3D {
            Positions = Point3DCollection.Parse("-1,0.75,0 -1,-0.75,0 1,-0.75,0 1,0.75,0"),
            TriangleIndices = Int32Collection.Parse("0 1 2 0 2 3"),
            TextureCoordinates = PointCollection.Parse("0,0 0,1 1,1 1,0")
        };
        private List<FrameworkElement> cardBacks = new List<FrameworkElement>();
        private bool cardsChanged;
        private ViewStateBase currentView;

        /// <summary>
        /// Raised when SelectedIndex changes.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Raised when IsSelectedCardFrontForward changes.
        /// </summary>
        public event EventHandler SelectedCardFrontChanged;

        public ElementFlow() {
            Focusable = true;
            FocusVisualStyle = null;
            viewport.Camera = new PerspectiveCamera(new Point3D(0, 0, 8), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 60);
            viewport.Children.Add(new ModelVisual3D { Content = new AmbientLight(Colors.White) });
            viewport.Children.Add(cardModels);
            AddVisualChild(viewport);
        }

        /// <summary>
        /// Distance between the selected card and its nearest neighbours.
        /// </summary>
        public double FrontItemGap {
            get { return (double)GetValue(FrontItemGapProperty); }
            set { SetValue(FrontItemGapProperty, value); }
        }

        /// <summary>
        /// How far the selected card comes forward.
        /// </summary>
        public double PopoutDistance {
            get { return (double)GetValue(PopoutDistanceProperty); }
            set { SetValue(PopoutDistanceProperty, value); }
        }

        /// <summary>
        /// Angle in degrees of the cards beside the selected one.
        /// </summary>
        public double TiltAngle {
            get { return (double)GetValue(TiltAngleProperty); }
            set { SetValue(TiltAngleProperty, value); }
        }

        /// <summary>
        /// Distance between two cards beside the selected one.
        /// </summary>
        public double ItemGap {
            get { return (double)GetValue(ItemGapProperty); }
            set { SetValue(ItemGapProperty, value); }
        }

        public int SelectedIndex {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Every card is a child, so the selected child is the selected item.
        /// </summary>
        public int SelectedChildIndex {
            get { return SelectedIndex; }
        }

        /// <summary>
        /// True while the selected card shows its front.
        /// </summary>
        public bool IsSelectedCardFrontForward {
            get { return (bool)GetValue(IsSelectedCardFrontForwardProperty); }
            set { SetValue(IsSelectedCardFrontForwardProperty, value); }
        }

        /// <summary>
        /// Set while moving left onto a card, so FlipCard turns it to its back at once, before it
        /// shows in the selected place.
        /// </summary>
        public bool MovingLeftBeforeCardRealized { get; set; }

        /// <summary>
        /// The view state that places the cards; setting it places them at once.
        /// </summary>
        public ViewStateBase CurrentView {
            get { return currentView; }
            set {
                currentView = value;
                currentView.Owner = this;
                PlaceCards(TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Turns the selected card to its back while its front is forward, else to its front.
        /// </summary>
        public void FlipCard() {
            if (currentView != null && SelectedChildIndex < cardModels.Children.Count) {
                currentView.FlipItem((Transform3DGroup)cardModels.Children[SelectedChildIndex].Transform, SelectedChildIndex,
                    IsSelectedCardFrontForward, MovingLeftBeforeCardRealized ? TimeSpan.Zero : MoveDuration);
            }
        }

        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ElementFlow)d).PlaceCards(TimeSpan.Zero);
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ElementFlow flow = (ElementFlow)d;
            flow.PlaceCards(MoveDuration);
            if (flow.SelectedIndexChanged != null) {
                flow.SelectedIndexChanged(flow, EventArgs.Empty);
            }
        }

        private static void OnSelectedCardFrontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ElementFlow flow = (ElementFlow)d;
            if (flow.SelectedCardFrontChanged != null) {
                flow.SelectedCardFrontChanged(flow, EventArgs.Empty);
            }
        }

        private void PlaceCards(TimeSpan duration) {
            if (currentView != null) {
                for (int i = 0; i < cardModels.Children.Count; i++) {
                    currentView.PlaceItem((Transform3DGroup)cardModels.Children[i].Transform, i, duration);
                }
            }
        }

        /// <summary>
        /// Builds one model per card: the card itself painted on the front face and its CardBack,
        /// turned upright for a flip about the X axis, on the back face. The backs become children
        /// too, so their bindings find the list box above them.
        /// </summary>
        private void BuildCards() {
            cardsChanged = false;
            foreach (FrameworkElement back in cardBacks) {
                RemoveVisualChild(back);
            }
            cardBacks.Clear();
            cardModels.Children.Clear();
            foreach (FlashcardListBoxItem card in InternalChildren) {
                cardBacks.Add(card.CardBack);
                AddVisualChild(card.CardBack);
                GeometryModel3D model = new GeometryModel3D(cardMesh, new DiffuseMaterial(new VisualBrush(card)));
                model.BackMaterial = new DiffuseMaterial(new VisualBrush(card.CardBack) { RelativeTransform = new ScaleTransform(1, -1, 0.5, 0.5) });
                Transform3DGroup transform = new Transform3DGroup();
                transform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0)));
                transform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D()));
                transform.Children.Add(new TranslateTransform3D());
                cardModels.Children.Add(new ModelVisual3D { Content = model, Transform = transform });
            }
            PlaceCards(TimeSpan.Zero);
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved) {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (visualAdded is FlashcardListBoxItem || visualRemoved is FlashcardListBoxItem) {
                cardsChanged = true;
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index) {
            return viewport;
        }

        /// <summary>
        /// Reading InternalChildren generates the cards on first use.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) {
            UIElementCollection cards = InternalChildren;
            if (cardsChanged) {
                BuildCards();
            }
            foreach (UIElement card in cards) {
                card.Measure(CardSize);
            }
            foreach (FrameworkElement back in cardBacks) {
                back.Measure(CardSize);
            }
            viewport.Measure(availableSize);
            return new Size(double.IsInfinity(availableSize.Width) ? CardSize.Width : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? CardSize.Height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize) {
            foreach (UIElement card in InternalChildren) {
                card.Arrange(new Rect(CardSize));
            }
            foreach (FrameworkElement back in cardBacks) {
                back.Arrange(new Rect(CardSize));
            }
            viewport.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
