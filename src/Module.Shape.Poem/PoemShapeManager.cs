/*
 * Registers, under the MEF contract name "IShapeManager", the manager for the POEM shape type. It
 * supplies the shape's view model, canvas view, "format" editor and ancient-poem solution dialog,
 * and lists the resource names a shape refers to. GetPoemShape builds a new locked POEM shape that
 * spans the current presentation and carries the given PoemExtStyle as its extension data.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;
namespace DalviTra
{
    /// <summary>
    /// 古诗文图形生成管理器
    /// </summary>
    [Export("IShapeManager", typeof(IShapeManager))]
    public class PoemShapeManager : IShapeManager, IShapeAttribute, IShapeSolution
    {
        #region property

        public ShapeType ShapeType
        {
            get { return ShapeType.POEM; }
        }

        #endregion

        #region method

        /// <summary>
        /// 获取资源
        /// </summary>
        /// <param name="shape"></param>
        /// <returns></returns>
        public List<string> GetUsedResources(Shape shape)
        {
            List<string> usedImages = new List<string>();
            // Precondition: the shape's extensionStyle must be a PoemExtStyle with a non-null
            // PoemDetail, because the cast and the member reads below are not guarded.
            PoemExtStyle ext = (PoemExtStyle)shape.extensionStyle;
            if (!string.IsNullOrEmpty(ext.BackgroundImage))
            {
                usedImages.Add(ext.BackgroundImage);
            }
            // The audio URL is reported in the same list as the background image, so both count as
            // used resources.
            if (!string.IsNullOrEmpty(ext.PoemDetail.audio_url))
            {
                usedImages.Add(ext.PoemDetail.audio_url);
            }
            return usedImages;
        }
        public IShapeBaseVM CreateShapeVM()
        {
            return new PoemShapeVM();
        }
        public UserControl CreateShapeView()
        {
            return new PoemShapeView();
        }
        /// <summary>
        /// 创建编辑属性窗口
        /// </summary>
        /// <param name="attributeType"></param>
        /// <returns></returns>
        public UserControl CreateAttributeView(string attributeType)
        {
            // Only the "format" attribute type has an editor. Any other value, including null,
            // yields null.
            if (attributeType == "format") { return new PoemEditorView(); }
            return null;
        }

        public ISolutionVM GetSolutionVM(string name)
        {
            // The name is ignored, so every caller shares the one dialog view model, while
            // GetSolutionView builds a fresh view on each call.
            return AncientPoemsDialogVM.Instance;
        }

        public UserControl GetSolutionView(string name)
        {
            return new AncientPoemsDialogView();
        }

        public void ShowAttribute(string type = null)
        {
            // The type argument is ignored, and the shared poem editor is always shown.
            EditorInstance<PoemEditorVM>.Instance.Show();
        }

        public static Shape GetPoemShape(PoemExtStyle ext)
        {
            Shape poemShape = Shape.BlankShape(ShapeType.POEM);
            var width = PrepareGlobalParams.CurrentPresentation.width;
            var height = PrepareGlobalParams.CurrentPresentation.GetHeight();
            // Putting the corner at minus half of each dimension centres the shape on the origin.
            // For example, a 1000×600 presentation gives a rect starting at (-500, -300) with size
            // 1000×600.
            poemShape.shapeStyle.SetRect(width / -2, height / -2, width, height);
            poemShape.extensionStyle = ext;
            poemShape.shapeStyle.IsLock = true;
            return poemShape;
        }
        #endregion
    }

}
