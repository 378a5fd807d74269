/*
 * Flags for horizontal and vertical alignment; Center and Middle set both bits of their axis, so
 * they equal MaskHorizontal (0x03) and MaskVertical (0x0C).
 */
using System;


namespace TorvaZa.ConnectedComponentsWorkbench.Utilities.WinForms
{
    [Flags]
    public enum AlignStyle
    {
        None = 0x00,

        Left = 0x01,
        Center = Left | Right,
        Right = 0x02,
        MaskHorizontal = (Left | Right),


        Top = 0x04,
        Middle = Top | Bottom,
        Bottom = 0x08,
        MaskVertical = (Top | Bottom),
    }  // enum AlignStyle
}  // namespace TorvaZa.ConnectedComponentsWorkbench.Utilities.WinForms
