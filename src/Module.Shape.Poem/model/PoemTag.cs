/*
 * Filter options for poems: a list of dynasty entries, each an id with a display name.
 */
using System.Collections.Generic;

namespace DalviTraTools.HTTPModel
{
    /// <summary>
    /// 古诗文筛选项
    /// </summary>
    public class PoemTag
    {
        public List<PoemTagDetail> dynasty_list { get; set; }
    }

    /// <summary>
    /// 朝代或诗人
    /// </summary>
    public class PoemTagDetail
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
