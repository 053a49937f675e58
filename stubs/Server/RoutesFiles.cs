// Stand-in for the remote REST server: file upload and download, images, print cover images.
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.Net.Http.Headers;

namespace StandinServer;

public static partial class Routes
{
    const int NativeImageSize = 512;
    const int CategoryImageSize = 128;

    public static void MapFiles(RouteGroupBuilder anyToken, RouteGroupBuilder userToken, Store s)
    {
        // Multipart: every file part is stored; the answer lists them in order.
        userToken.MapPost("/file", async (HttpContext ctx) =>
        {
            if (!ctx.Request.HasFormContentType) return J.Error(ctx, 400, "expected multipart/form-data");
            await WithCrlfLines(ctx.Request);
            var form = await ctx.Request.ReadFormAsync();
            if (form.Files.Count == 0) return J.Error(ctx, 400, "no file in the form");
            var session = ServerApp.SessionOf(ctx);
            var files = new JsonArray();
            foreach (var part in form.Files)
            {
                using var buffer = new MemoryStream();
                await part.CopyToAsync(buffer);
                var file = s.AddFile(string.IsNullOrEmpty(part.ContentType) ? "application/octet-stream" : part.ContentType, part.FileName, buffer.ToArray(), session.UserId);
                files.Add(new JsonObject
                {
                    ["id"] = file.Id,
                    ["mediaType"] = file.MediaType,
                    ["origFileName"] = file.FileName,
                    ["path"] = $"/file/{file.Id}",
                    ["size"] = file.Bytes.LongLength,
                    ["uploaded"] = file.Uploaded,
                    ["userId"] = file.UserId,
                });
            }
            return J.Ok(ctx, J.Wrap("file", J.Wrap("files", files)), 201);
        });

        anyToken.MapGet("/file/{id}", (HttpContext ctx, string id) =>
        {
            if (!s.Files.TryGetValue(id, out var file)) return J.Error(ctx, 404, "no such file");
            return ctx.Request.Query["download"] == "true"
                ? Results.File(file.Bytes, file.MediaType, file.FileName)
                : Results.File(file.Bytes, file.MediaType);
        });

        // "?resize:W,H" (no key=value form): a blank PNG of that size. Without it: an uploaded PNG
        // as stored (the pipeline's library uploads one as "png"), else a blank PNG of the native size.
        anyToken.MapGet("/image/{id}", (HttpContext ctx, string id) =>
        {
            if (!s.Files.TryGetValue(id, out var file)) return J.Error(ctx, 404, "no such image");
            string query = Uri.UnescapeDataString(ctx.Request.QueryString.Value ?? "");
            int at = query.IndexOf("resize:", StringComparison.Ordinal);
            if (at >= 0)
            {
                var size = query[(at + "resize:".Length)..].Split('&')[0].Split(',');
                int w = size.Length > 0 && int.TryParse(size[0], out var pw) ? pw : NativeImageSize;
                int h = size.Length > 1 && int.TryParse(size[1], out var ph) ? ph : w;
                return Results.File(Png.Blank(w, h), "image/png");
            }
            if (Png.Is(file.Bytes)) return Results.File(file.Bytes, "image/png");
            return Results.File(Png.Blank(NativeImageSize, NativeImageSize), "image/png");
        });

        anyToken.MapGet("/print/coverImages/{type}", (HttpContext ctx, string type) =>
        {
            if (s.CoverImages[type] is not JsonArray covers) return J.Error(ctx, 404, "unknown cover type");
            return J.Ok(ctx, J.Wrap("print", J.Wrap("coverImages", covers.DeepClone())));
        });
    }

    /// <summary>
    /// The pipeline's library ends the lines of its multipart bodies with the platform's line
    /// break, a bare LF off Windows (its body then starts "\n--boundary\n"). Such a body has its
    /// boundary and header lines ended with CRLF, as from Windows, before the form is read; the
    /// parts' contents stay as sent (Latin-1 keeps every byte).
    /// </summary>
    static async Task WithCrlfLines(HttpRequest request)
    {
        string boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(request.ContentType).Boundary).Value;
        using var buffer = new MemoryStream();
        await request.Body.CopyToAsync(buffer);
        string body = Encoding.Latin1.GetString(buffer.ToArray());
        if (!string.IsNullOrEmpty(boundary) && body.StartsWith("\n--" + boundary + "\n", StringComparison.Ordinal))
        {
            var parts = body.Split("\n--" + boundary);
            var crlf = new StringBuilder();
            foreach (var part in parts[1..^1])
            {
                int blank = part.IndexOf("\n\n", StringComparison.Ordinal);
                crlf.Append("--" + boundary + part[..blank].Replace("\n", "\r\n") + "\r\n\r\n" + part[(blank + 2)..] + "\r\n");
            }
            body = crlf.Append("--" + boundary + "--\r\n").ToString();
        }
        request.Body = new MemoryStream(Encoding.Latin1.GetBytes(body));
        request.ContentLength = request.Body.Length;
    }
}
