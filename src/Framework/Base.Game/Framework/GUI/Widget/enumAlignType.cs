namespace ZaldaDor.Framework.Misc
{
    // 对齐方式
    public enum enumAlignType : byte
    {
        /// <summary>
        /// Values start at 1, so a zero byte matches no alignment.
        /// </summary>
        L2R = 1,         //从左上到右下
        R2L = 2,         //从右下到左上
        T2B = 3,         //从左下到右上
        B2T = 4,         //从右上到左下
        Max = 5,
    };
};
