/*
 * Enumerations for cursors, placeable kinds, snapping and placement modes, undo actions, tool
 * sub-menus, selection kinds, text orientation and alignment, and fonts.
 */
namespace Model.Enums
{
    /// <summary>
    /// None of these enums assigns explicit values, so each starts at 0 in declared order; for
    /// example, Normal is 0 here.
    /// </summary>
    public enum CursorType { Normal, ArrowPlus, ArrowMinus, Grab, Link, Wait }

    public enum PlaceableType { Default, Wall, Joint, Decoration, WallDecorationBothSides, Character, Text }

    public enum SnapType { None, Center, Edge, Corner, EdgeOrCorner }

    public enum PlacementType { Single, Line, Rectangle }

    public enum UndoRedoActionType { Create, Delete, Move, Rotate, SettingsChange }

    public enum ToolsSubMenu { BuildOrSummon, DecorateOrRoll, Adjust }

    public enum SelectionType { Normal, Isometric }

    public enum TextOrientation { Normal, Camera, IsoDownWall, IsoDownFloor, IsoUpWall, IsoUpFloor }

    public enum TextAlignment { Left, Center, Right, Justify }

    public enum Font
    {
        AlexBrush, ArchitectsDaughter, Averia, AveriaBold, Bilbo, BilboSwashCaps, BrushRunes,
        CalligraphyDragonRunes, CCokerHand, Dashley, Eadui, EngineerHand, Feltpen, Graziano, GreatVibes,
        LibertinusSans, Neythal, NeythalBold, RonsFont, Yahfie, YahfieBold, YahfieLight
    }
}
