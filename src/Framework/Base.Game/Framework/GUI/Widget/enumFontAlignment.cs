/*
 * Three alignments valued 0, 1 and 2 in order; an unset field is Left.
 */
namespace ZaldaDor.Framework.Misc
{
    public enum enumFontAlignment
    {
        enumFontAlignment_Left,
        enumFontAlignment_Right,
        enumFontAlignment_Center
    }
}
