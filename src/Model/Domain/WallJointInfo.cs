using UnityEngine;

namespace Model.Domain
{
    /// <summary>
    /// Each joint property holds an image path and stays null until assigned.
    /// VisibilityColliderOffset is a struct that defaults to the zero vector.
    /// </summary>
    public class WallJointInfo
    {
        public string StraightJoint { get; set; } // for points between straight walls
        public string TopAngleJoint { get; set; } // where the straight wall starts curving up in the isometric room layout
        public string BottomAngleJoint { get; set; } // where the straight wall starts curving down in the isometric room layout
        public string SideAngleJoint { get; set; } // where the point is on the outside of the curve
        public string CrossJoint { get; set; } // for points that join four walls
        public string TopHeavyTJoint { get; set; } // for the point facing the northeast corner of the isometric room
        public string BottomHeavyTJoint { get; set; } // for the point facing the southwest corner of the isometric room
        public string VisibilityColliderImagePath { get; set; }
        public Vector2 VisibilityColliderOffset { get; set; }
    }
}
