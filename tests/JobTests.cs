using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using DalviTra;
using DalviTraModel;
using Xunit;

// The module's statics and the setting DALVITRA_API are shared: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Module.Shape.Poem.Tests;

/// <summary>Starts the poem server stand-in once, on a free loopback port, and points DALVITRA_API at it.</summary>
internal static class Server
{
    /// <summary>
    /// Lazy starts the server once per run, on the first read of Address.
    /// </summary>
    private static readonly Lazy<string> address = new(() =>
    {
        // Binding port 0 lets the system pick a free port; the probe is stopped so the
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = PoemServer.PoemServer.Start($"http://127.0.0.1:{port}/");
        Environment.SetEnvironmentVariable("DALVITRA_API", server.Address);
        return server.Address;
    });

    public static string Address => address.Value;

    /// <summary>Opens the preview of the poem with that id and waits for its first tab.</summary>
    public static AncientPoemsDetailVM Preview(int id)
    {
        var preview = AncientPoemsDetailVM.Instance;
        // Reset first, so the wait below only passes once this Show sets it.
        preview.Check1 = false;
        preview.Show(new PoemPageData { id = id });
        Until(() => preview.Check1);
        return preview;
    }

    public static void Until(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        // Polls every 20 ms and fails the test once 10 seconds have passed.
        while (!condition())
        {
            Assert.True(clock.ElapsedMilliseconds < 10000, "no answer in time");
            Thread.Sleep(20);
        }
    }
}

public class JobTests
{
    public JobTests() => _ = Server.Address;

    [Fact]
    public void PreviewFillsEachTabAndInsertsItsTextAsAShape()
    {
        var preview = Server.Preview(1);

        Assert.Equal("静夜思", preview.PoemDetail.title);
        Assert.Equal("李白客居他乡，秋夜望月，写下这首思乡小诗。", preview.Content);
        Assert.True(ShapesEditParams.SolutionShapePickDialogVM.SelectedShapeButton.IsNextView);
        // No wait after switching tabs: the test expects Content to change at once.
        preview.Check2 = true;
        Assert.Equal("明亮的月光洒在床前，好像地上结了一层霜。\r\n抬头望着明月，低头想起远方的故乡。\r\n", preview.Content);
        preview.Check3 = true;
        Assert.Equal("疑：好像。\r\n举头：抬头。\r\n", preview.Content);
        preview.Check4 = true;
        Assert.Equal("全诗不用奇字，以月光牵出乡愁，明白如话而意味深长。", preview.Content);
        Assert.Empty(preview.StatusText);

        // The inserted shape is checked as the current slide's last one.
        preview.CreateTextShapeCommand.Execute(null);
        var added = ShapesEditParams.PrepareEditorVM.CurrentSlide.shapes.Last();
        Assert.Equal((ShapeType.TEXT, preview.Content), (added.type, added.text));
    }

    [Fact]
    public void PreviewOfAPoemWithoutRemarksShowsTheNoneYetNote()
    {
        var preview = Server.Preview(5);

        preview.Check3 = true;

        Assert.Empty(preview.Content);
        Assert.Equal("当前还没有注释呢～", preview.StatusText);
    }

    [Fact]
    public void BackgroundEditorListsAllTypesAndPicturesThenThoseOfTheChosenType()
    {
        var editor = EditorInstance<PoemEditorVM>.Instance;

        editor.Show();
        Server.Until(() => editor.PoemBackGroundImageDataItem != null && !editor.IsShowLodingPic);

        Assert.Equal(new[] { "全部", "山水", "花鸟" }, editor.BackgroundTypeDataItem.Select(t => t.name));
        Assert.Equal(3, editor.PoemBackGroundImageDataItem.Count);
        editor.SelectedBackgroundType = editor.BackgroundTypeDataItem[2];
        Server.Until(() => !editor.IsShowLodingPic);
        Assert.Equal(Server.Address + "files/huaniao1.png", Assert.Single(editor.PoemBackGroundImageDataItem).url);
        Assert.False(editor.IsShowEmpty);
        // A type the server has no pictures for must give an empty list and the empty note.
        editor.SelectedBackgroundType = new PoemBackGroundType { type = 9, name = "无" };
        Server.Until(() => !editor.IsShowLodingPic);
        Assert.Empty(editor.PoemBackGroundImageDataItem);
        Assert.True(editor.IsShowEmpty);
    }
}

public class ErrorPathTests
{
    public ErrorPathTests() => _ = Server.Address;

    [Fact]
    public void WithNoServerTheEditorPictureListEndsEmptyAndNotLoading()
    {
        var editor = EditorInstance<PoemEditorVM>.Instance;
        // Cleared first, so the assert at the end shows that the failed request set it.
        editor.IsShowEmpty = false;
        // Port 1 on loopback is expected to refuse the connection; finally restores the address so
        // later tests still reach the server.
        Environment.SetEnvironmentVariable("DALVITRA_API", "http://127.0.0.1:1/");
        try
        {
            editor.SelectedBackgroundType = new PoemBackGroundType { type = 1, name = "山水" };
            Server.Until(() => !editor.IsShowLodingPic);
        }
        finally
        {
            Environment.SetEnvironmentVariable("DALVITRA_API", Server.Address);
        }
        Assert.True(editor.IsShowEmpty);
    }

    [Fact]
    public void AnUnknownPoemLeavesThePreviewAsItWas()
    {
        var preview = Server.Preview(3);
        var shown = (preview.PoemDetail, preview.Content);

        preview.Show(new PoemPageData { id = 999 });
        Thread.Sleep(500);

        Assert.Equal(shown, (preview.PoemDetail, preview.Content));
    }
}
