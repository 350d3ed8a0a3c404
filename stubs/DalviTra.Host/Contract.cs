// Stand-in for the DalviTra editor's plug-in contract and view-model bases:
// what a shape module implements and derives from, with plain behaviour.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;

namespace DalviTra
{
    public interface IShapeManager
    {
        ShapeType ShapeType { get; }
        List<string> GetUsedResources(Shape shape);
        IShapeBaseVM CreateShapeVM();
        UserControl CreateShapeView();
    }

    public interface IShapeAttribute
    {
        UserControl CreateAttributeView(string attributeType);
        void ShowAttribute(string type = null);
    }

    public interface IShapeSolution
    {
        ISolutionVM GetSolutionVM(string name);
        UserControl GetSolutionView(string name);
    }

    public delegate void IsShowChangedDelegate();

    public interface ISolutionVM
    {
        IsShowChangedDelegate IsShowChangedEvent { get; set; }
        Visibility IsShow { get; set; }
        void Show();
    }

    public interface IShapeBaseVM
    {
        Shape Shape { get; set; }
        bool IsDragingStart { get; set; }
        void OnDataLoaded();
    }

    public class BaseVM : ViewModelBase
    {
    }

    /// <summary>An attribute page of the editor: shown on demand, told when the selection changes.</summary>
    public class EditorPage : BaseVM
    {
        private static readonly List<EditorPage> pages = new List<EditorPage>();

        public bool IfShow { get; set; }

        protected static void RegisterPage(EditorPage page)
        {
            pages.Add(page);
        }

        internal static void RaiseAll()
        {
            foreach (var page in pages.ToList()) page.RaiseProperty();
        }

        public virtual void Show()
        {
            IfShow = true;
        }

        public virtual void RaiseProperty()
        {
        }
    }

    public class EditorInstance<T> : EditorPage where T : EditorPage, new()
    {
        protected static T instance;

        public static T Instance => instance ?? (instance = new T());
    }
}

namespace Module.Core
{
    using DalviTra;

    public class ShapeBaseVM : BaseVM, IShapeBaseVM
    {
        public Visibility[] ThumbVisibilities { get; } = Enumerable.Repeat(Visibility.Collapsed, 9).ToArray();

        public Shape Shape { get; set; }

        public bool IsDragingStart { get; set; }

        public virtual void OnDataLoaded()
        {
        }
    }
}
