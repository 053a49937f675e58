// Stand-in for the remote REST server: file upload and download, images, print cover images.
using System.Text.Json.Nodes;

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
        // as stored, else a blank PNG of the native size.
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
            if (file.MediaType == "image/png") return Results.File(file.Bytes, "image/png");
            return Results.File(Png.Blank(NativeImageSize, NativeImageSize), "image/png");
        });

        anyToken.MapGet("/print/coverImages/{type}", (HttpContext ctx, string type) =>
        {
            if (s.CoverImages[type] is not JsonArray covers) return J.Error(ctx, 404, "unknown cover type");
            return J.Ok(ctx, J.Wrap("print", J.Wrap("coverImages", covers.DeepClone())));
        });
    }
}
