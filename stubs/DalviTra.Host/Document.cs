// Stand-in for the DalviTra editor's document model: presentation, slides, shapes and their factories.
using System.Collections.Generic;
using System.IO;
using DalviTraModel;

namespace DalviTra
{
    public enum ShapeType { TEXT, AUDIO, POEM }

    public class ShapeStyle
    {
        public double x, y, width, height;
        public bool IsLock;

        public void SetRect(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public void SetRect(double x, double y, double width, double height)
        {
            SetRect(x, y);
            this.width = width;
            this.height = height;
        }
    }

    public class Shape
    {
        public ShapeType type;
        public ShapeStyle shapeStyle = new ShapeStyle();
        public object extensionStyle;
        /// <summary>The text of a text shape.</summary>
        public string text;
        /// <summary>The file of an audio shape, in the presentation folder.</summary>
        public string fileName;

        public static Shape BlankShape(ShapeType type) => new Shape { type = type };
    }

    public class Presentation
    {
        public double width = 1920;
        public double ratio = 16.0 / 9;
        public string folder = Path.Combine(Path.GetTempPath(), "DalviTra", "presentation");
        public List<Slide> slides = new List<Slide> { new Slide() };

        public double GetHeight() => width / ratio;
    }

    public static class PrepareGlobalParams
    {
        public static Presentation CurrentPresentation = new Presentation();
    }
}

namespace DalviTraModel
{
    using DalviTra;

    public class Slide
    {
        public List<Shape> shapes = new List<Shape>();
    }
}

namespace DalviTra.ShapeHelper
{
    using DalviTraModel;

    public static class SlideFactory
    {
        public static Slide BlankSlide() => new Slide();
    }

    public static class ShapeFactory
    {
        public static Shape BlankTextShape(string text) => new Shape { type = ShapeType.TEXT, text = text };

        public static Shape AudioShapeFromPresentation(string fileName) => new Shape { type = ShapeType.AUDIO, fileName = fileName };
    }
}
