// Stand-in for the DalviTra poem content server: answers the poem API (POST, JSON body) from
// poems.json beside it, and serves placeholder files for its pictures and audio.
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PoemServer;

public record Dynasty(int id, string name);
public record Author(int id, string name, int dynasty_id);
public record Poem(int id, string title, int author_id, string content, string? audio,
    List<string> background, List<string> translation, List<string> remark, List<string> appreciation);
public record BackgroundType(int type, string name);
public record Picture(int type, string file);
public record PoemData(List<Dynasty> dynasties, List<Author> authors, List<Poem> poems,
    List<BackgroundType> background_types, List<Picture> pictures);

public class PoemServer
{
    public const string DefaultBackground = "pictemp/7d19a1e8-0c02-45c4-8783-d3fb8c25a13f";
    private const int PageSize = 5;
    // A blank 16×16 PNG, for every picture.
    private static readonly byte[] BlankPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAFElEQVR42mP4TyJgGNUwqmH4agAAr639H23ooMoAAAAASUVORK5CYII=");
    // About a second of silent MPEG audio frames (128 kbit/s, 44.1 kHz), for every audio.
    private static readonly byte[] SilentMp3 = Enumerable.Range(0, 38)
        .SelectMany(_ => new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.Concat(new byte[413])).ToArray();

    private readonly HttpListener listener = new();
    private readonly PoemData data = JsonSerializer.Deserialize<PoemData>(
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "poems.json")))!;

    public string Address { get; }

    private PoemServer(string address)
    {
        Address = address;
        listener.Prefixes.Add(address);
        listener.Start();
        _ = Task.Run(Serve);
    }

    public static PoemServer Start(string address) => new(address.TrimEnd('/') + "/");

    private async Task Serve()
    {
        while (true)
        {
            var context = await listener.GetContextAsync();
            _ = Task.Run(() => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var url = context.Request.Url!;
        var path = url.AbsolutePath.Trim('/');
        var files = url.GetLeftPart(UriPartial.Authority) + "/files/";
        using var response = context.Response;
        if (context.Request.HttpMethod == "GET")
        {
            var file = path == DefaultBackground || data.pictures.Any(p => "files/" + p.file == path) ? BlankPng
                : data.poems.Any(p => p.audio != null && "files/" + p.audio == path) ? SilentMp3 : null;
            response.StatusCode = file == null ? 404 : 200;
            response.OutputStream.Write(file ?? []);
            return;
        }
        object answer;
        try
        {
            var body = JsonNode.Parse(context.Request.InputStream)!.AsObject();
            int Number(string name) => body[name]?.GetValue<int>() ?? 0;
            int dynastyId = Number("dynasty_id"), authorId = Number("author_id"), page = Number("page"), type = Number("type");
            answer = path switch
            {
                "poem/filters" => Ok(new { dynasty_list = data.dynasties }),
                "poem/authors" => Page(data.authors
                    .Where(a => dynastyId == 0 || a.dynasty_id == dynastyId)
                    .Select(a => new { a.id, a.name }), page),
                "poem/list" => Page(FindPoems((string?)body["keyword"] ?? "", dynastyId, authorId), page),
                "poem/detail" => Detail(Number("id"), files),
                "poem/background/types" => Ok(data.background_types),
                "poem/background/pictures" => Ok(data.pictures
                    .Where(p => type == 0 || p.type == type)
                    .Select(p => new { url = files + p.file })),
                _ => new { code = 404, msg = "no such path: " + path },
            };
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException or FormatException)
        {
            answer = new { code = 400, msg = "bad request: " + e.Message };
        }
        response.ContentType = "application/json; charset=utf-8";
        JsonSerializer.Serialize(response.OutputStream, answer);
    }

    private static object Ok(object data) => new { code = 0, msg = "", data };

    private static object Page<T>(IEnumerable<T> items, int page)
    {
        var all = items.ToList();
        return new
        {
            code = 0,
            msg = "",
            data = all.Skip(page * PageSize).Take(PageSize),
            paginator = new { total_count = all.Count, total_pages = (all.Count + PageSize - 1) / PageSize },
        };
    }

    private Author AuthorOf(Poem poem) => data.authors.First(a => a.id == poem.author_id);

    private string DynastyOf(Poem poem) => data.dynasties.First(d => d.id == AuthorOf(poem).dynasty_id).name;

    /// <summary>Poems of the dynasty and author (0: any) whose title, author or text holds the keyword.</summary>
    private IEnumerable<object> FindPoems(string keyword, int dynastyId, int authorId) => data.poems
        .Where(p => authorId == 0 || p.author_id == authorId)
        .Where(p => dynastyId == 0 || AuthorOf(p).dynasty_id == dynastyId)
        .Where(p => p.title.Contains(keyword) || AuthorOf(p).name.Contains(keyword) || p.content.Contains(keyword))
        .Select(p => new { p.id, p.title, dynasty = DynastyOf(p), author = AuthorOf(p).name, p.content });

    private object Detail(int id, string files)
    {
        var p = data.poems.FirstOrDefault(p => p.id == id);
        if (p == null) return new { code = 404, msg = "no poem " + id };
        static List<object> Contents(List<string> texts) => texts.Select(t => (object)new { content = t }).ToList();
        return Ok(new
        {
            p.id, p.title, dynasty = DynastyOf(p), author = AuthorOf(p).name, p.content,
            audio_url = p.audio == null ? "" : files + p.audio,
            poem_background_list = Contents(p.background),
            sentence_translation_list = Contents(p.translation),
            sentence_remark_list = Contents(p.remark),
            poem_appreciation_list = Contents(p.appreciation),
        });
    }
}
