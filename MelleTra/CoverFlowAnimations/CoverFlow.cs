/*
 * Computes each item's target pose in a cover-flow layout from Owner's spacing, tilt and
 * selection. Earlier items go left and later items go right, tilted opposite ways about Y. The
 * selected item faces front at PopoutDistance, and flips turn about X.
 */
namespace MelleTra.CoverFlowAnimations {
    using System;
    using System.Windows.Media.Media3D;
    using MelleTra.CoverFlowAnimations.ViewStates;

    public class CoverFlow : ViewStateBase {
        /// <summary>
        /// Example: ItemGap 10, FrontItemGap 20, selection 5 and index 3 give X = -10*(5-3) - 20 =
        /// -40.
        /// </summary>
        protected override Motion GetPreviousMotion(Int32 index) {
            return new Motion {
                Angle = Owner.TiltAngle,
                Axis = new Vector3D(0, 1, 0),
                X = -1 * Owner.ItemGap * (Owner.SelectedChildIndex - index) - Owner.FrontItemGap
            };
        }

        /// <summary>
        /// This mirrors the previous case: index 7 with the same values gives X = 10*(7-5) + 20 =
        /// 40.
        /// </summary>
        protected override Motion GetNextMotion(Int32 index) {
            return new Motion {
                Angle = -1 * Owner.TiltAngle,
                Axis = new Vector3D(0, 1, 0),
                X = Owner.ItemGap * (index - Owner.SelectedChildIndex) + Owner.FrontItemGap
            };
        }

        protected override Motion GetSelectionMotion(Int32 index) {
            return new Motion {
                Angle = 0,
                Axis = new Vector3D(0, 1, 0),
                X = 0,
                Z = Owner.PopoutDistance
            };
        }

        protected override Motion GetFrontFlipMotion(Int32 index) {
            return new Motion {
                Angle = 180,
                Axis = new Vector3D(1, 0, 0)
            };
        }

        protected override Motion GetBackFlipMotion(Int32 index) {
            return new Motion {
                Angle = 0,
                Axis = new Vector3D(1, 0, 0)
            };
        }
    }
}
