namespace MelleTra.CoverFlowAnimations.ViewStates {
    using System;
    using System.Windows;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// A layout of the cards of an ElementFlow: the motion of each card before, at and after the
    /// selected one, and the flips of the selected card. Each card's transform holds its flip
    /// rotation, its rotation and its translation, in that order.
    /// </summary>
    public abstract class ViewStateBase {
        /// <summary>
        /// The panel whose cards this view places.
        /// </summary>
        public ElementFlow Owner { get; internal set; }

        protected abstract Motion GetPreviousMotion(Int32 index);

        protected abstract Motion GetNextMotion(Int32 index);

        protected abstract Motion GetSelectionMotion(Int32 index);

        protected abstract Motion GetFrontFlipMotion(Int32 index);

        protected abstract Motion GetBackFlipMotion(Int32 index);

        /// <summary>
        /// Moves the card at index to its place before, at or after the selected card.
        /// </summary>
        internal void PlaceItem(Transform3DGroup transform, Int32 index, TimeSpan duration) {
            Motion motion;
            if (index < Owner.SelectedChildIndex) {
                motion = GetPreviousMotion(index);
            }
            else if (index > Owner.SelectedChildIndex) {
                motion = GetNextMotion(index);
            }
            else {
                motion = GetSelectionMotion(index);
            }
            AxisAngleRotation3D rotation = (AxisAngleRotation3D)((RotateTransform3D)transform.Children[1]).Rotation;
            rotation.Axis = motion.Axis;
            Animate(rotation, AxisAngleRotation3D.AngleProperty, motion.Angle, duration);
            TranslateTransform3D translation = (TranslateTransform3D)transform.Children[2];
            Animate(translation, TranslateTransform3D.OffsetXProperty, motion.X, duration);
            Animate(translation, TranslateTransform3D.OffsetYProperty, motion.Y, duration);
            Animate(translation, TranslateTransform3D.OffsetZProperty, motion.Z, duration);
        }

        /// <summary>
        /// Turns the card at index to its back while its front is forward, else back to its front.
        /// </summary>
        internal void FlipItem(Transform3DGroup transform, Int32 index, bool frontForward, TimeSpan duration) {
            Motion motion = frontForward ? GetFrontFlipMotion(index) : GetBackFlipMotion(index);
            AxisAngleRotation3D flip = (AxisAngleRotation3D)((RotateTransform3D)transform.Children[0]).Rotation;
            flip.Axis = motion.Axis;
            Animate(flip, AxisAngleRotation3D.AngleProperty, motion.Angle, duration);
        }

        /// <summary>
        /// A zero duration sets the value at once, as while the display animates the gaps; else the
        /// animation runs from the value shown now, which SetValue alone would skip.
        /// </summary>
        private static void Animate(Animatable target, DependencyProperty property, double value, TimeSpan duration) {
            double from = (double)target.GetValue(property);
            target.SetValue(property, value);
            target.BeginAnimation(property, duration == TimeSpan.Zero ? null : new DoubleAnimation(from, value, duration));
        }
    }
}
