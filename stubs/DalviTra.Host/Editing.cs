// Stand-in for the DalviTra editor's editing state: the current slide and its shape view models,
// the selection, the undo record and the shape-pick dialog.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DalviTraModel;

namespace DalviTra
{
    public enum ActionType { MODIFY, Custom }

    public class PrepareEditorVM
    {
        public bool IsDigital;
        public Slide CurrentSlide = PrepareGlobalParams.CurrentPresentation.slides[0];
        /// <summary>The current slide's shape view models, in shape order.</summary>
        public ObservableCollection<IShapeBaseVM> ShapeVMList = new ObservableCollection<IShapeBaseVM>();
        public List<(ActionType type, object oldValue, Shape shape)> Actions = new List<(ActionType, object, Shape)>();

        /// <summary>Puts the slide into the presentation (-1: at the end); when selected, it becomes current.</summary>
        public void InsertSlide(Slide slide, int index, bool select)
        {
            var slides = PrepareGlobalParams.CurrentPresentation.slides;
            slides.Insert(index < 0 ? slides.Count : index, slide);
            if (!select) return;
            CurrentSlide = slide;
            ShapeVMList.Clear();
            slide.shapes.ForEach(AddShapeVM);
        }

        public void AddNewShape(Shape shape)
        {
            CurrentSlide.shapes.Add(shape);
            AddShapeVM(shape);
        }

        public void AddAction(ActionType type, object oldValue = null, Shape shape = null)
        {
            Actions.Add((type, oldValue, shape));
        }

        /// <summary>Builds the shape's view model through the manager registered for its type, if any.</summary>
        private void AddShapeVM(Shape shape)
        {
            if (!ShapesEditParams.ShapeManagers.TryGetValue(shape.type, out var manager)) return;
            var vm = manager.CreateShapeVM();
            vm.Shape = shape;
            vm.OnDataLoaded();
            ShapeVMList.Add(vm);
        }
    }

    public class ShapeButton
    {
        public bool IsNextView;
    }

    public class SolutionShapePickDialogVM
    {
        public ShapeButton SelectedShapeButton = new ShapeButton();
    }

    public static class ShapesEditParams
    {
        public static Dictionary<ShapeType, IShapeManager> ShapeManagers = new Dictionary<ShapeType, IShapeManager>();
        public static PrepareEditorVM PrepareEditorVM = new PrepareEditorVM();
        public static SolutionShapePickDialogVM SolutionShapePickDialogVM = new SolutionShapePickDialogVM();
    }

    public static class SelectShapeVMManager
    {
        public static List<IShapeBaseVM> CurrentSelectShapeVMs = new List<IShapeBaseVM>();

        public static void Select(params IShapeBaseVM[] shapeVMs)
        {
            CurrentSelectShapeVMs = shapeVMs.ToList();
            EditorPage.RaiseAll();
        }
    }
}
