/*
 * Plain data holders for a background-image category (numeric type and display name) and an image
 * address.
 */
namespace DalviTra
{
    /// <summary>
    /// 背景图分类
    /// </summary>
    public class PoemBackGroundType
    {
        public int type { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// 背景图
    /// </summary>
    public class PoemBackGroundImage
    {
        public string url { get; set; }
    }
}
