/*
 * Data shapes for poems: a list entry with id, title, dynasty, author and text, and a detail that
 * extends it with an audio address and four lists of text sections.
 */
using System.Collections.Generic;

namespace DalviTraModel
{
    /// <summary>
    /// 古诗文列表中的一首
    /// </summary>
    public class PoemPageData
    {
        public int id { get; set; }
        public string title { get; set; }
        public string dynasty { get; set; }
        public string author { get; set; }
        public string content { get; set; }
    }

    /// <summary>
    /// 古诗文详情：原文、创作背景、译文、注释、赏析
    /// </summary>
    public class PoemDetail : PoemPageData
    {
        public string audio_url { get; set; }
        public List<PoemContent> poem_background_list { get; set; }
        public List<PoemContent> sentence_translation_list { get; set; }
        public List<PoemContent> sentence_remark_list { get; set; }
        public List<PoemContent> poem_appreciation_list { get; set; }
    }

    /// <summary>
    /// Wraps one block of text, so each detail section is a list of these.
    /// </summary>
    public class PoemContent
    {
        public string content { get; set; }
    }
}
