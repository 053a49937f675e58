using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DORRATEC;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;
using UnityEngine;
using Xunit;

/// <summary>Specs, projects, masters, scene configs and drawings through RemoteDataService.</summary>
public class SpecJobTests
{
    static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..6];

    static ProjectInfo Info(string name) => new ProjectInfo { name = name, bidDate = "2024-05-01", area = "1200", address = "1 Main St",
        countryId = 6251999, countryValue = "Canada", collaborators = new CollaboratorInfo[0] };

    [Fact]
    public void SpecsAreCreatedFoundPagedRenamedReadAndDeleted()
    {
        var rds = Net.Scene();
        string name = Unique("Kitchen");
        var spec = Net.Run(rds.CreateNewSpecAsync(name));
        Assert.Equal(name, (string)Net.Server.Specs[spec.id].Data["name"]);
        Assert.Contains(Net.Server.AnalyticsEvents, e => e.ToJsonString().Contains("New Spec Created"));

        Assert.Equal(spec.id, Assert.Single(Net.Run(rds.GetSpecsByNameAsync(10, 0, name)).specs).id);
        var page = Net.Run(rds.GetAllSpecsAsync(1, 0));
        Assert.Equal(Net.Server.Specs.Values.Count(s => !s.Master && s.OfficeId == 101), page.count);
        Assert.Equal(page.count > 1, page.hasNextPage);

        Net.Run(rds.RenameSpecAsync(spec.id.ToString(), name + " B", false));
        Assert.Equal(name + " B", Net.Run(rds.GetSpecAsync(spec.id.ToString())).name);
        Net.Run(rds.DeleteSpecAsync(spec.id.ToString()));
        Assert.False(Net.Server.Specs.ContainsKey(spec.id));
    }

    [Fact]
    public void ProjectsAreCreatedFoundEditedGivenASpecAndDeleted()
    {
        var rds = Net.Scene();
        string name = Unique("Tower");
        var project = Net.Run(rds.CreateNewProject(Info(name)));
        Assert.Equal(("Canada", 1200L), ((string)Net.Server.Projects[project.id].Data["location"]["country"]["value"], project.area));
        Assert.Equal(project.id, Assert.Single(Net.Run(rds.GetProjectsByNameAsync(10, 0, name)).projects).id);

        project.name = name + " B";
        Net.Run(rds.EditProjectAsync(project.id.ToString(), project));
        Assert.Equal(name + " B", Net.Run(rds.GetProjectAsync(project.id.ToString())).name);

        var spec = Net.Run(rds.CreateNewSpecAsync("Lobby"));
        Assert.True(Net.Run(rds.LinkSpecToProject(spec.id.ToString(), project.id.ToString())));
        Assert.Contains(spec.id, Net.Run(rds.GetSpecsByProjectAsync(10, 0, project.id.ToString())).specs.Select(s => s.id));
        // By name within the project: not its other spec, nor a lobby of no project.
        Assert.True(Net.Run(rds.LinkSpecToProject(Net.Run(rds.CreateNewSpecAsync("Stair")).id.ToString(), project.id.ToString())));
        Net.Run(rds.CreateNewSpecAsync("Lobby"));
        Assert.Equal(spec.id, Assert.Single(Net.Run(rds.GetSpecsByProjectAndNameAsync(project.id.ToString(), 10, 0, "lob")).specs).id);

        Net.Run(rds.DeleteProjectAsync(project.id.ToString()));
        Assert.False(Net.Server.Projects.ContainsKey(project.id));
    }

    [Fact]
    public void MastersGetSpecsAreDuplicatedCopiedToAProjectEditedAndDeleted()
    {
        var rds = Net.Scene();
        string name = Unique("Template");
        var master = Net.Run(rds.CreateNewMasters(Info(name)));
        Assert.True(Net.Server.Projects[master.id].Master);
        var spec = Net.Run(rds.AddSpecToMasterAsync("Restroom", master.id.ToString()));
        Net.Run(rds.RenameSpecAsync(spec.id.ToString(), "Restroom A", true));
        Assert.Equal("Restroom A", Net.Run(rds.GetMastersSpecAsync(spec.id.ToString())).name);
        Assert.Equal(master.id, Assert.Single(Net.Run(rds.GetMastersProjectsAsync(10, 0, name)).projects).id);

        var copy = Net.Run(rds.DuplicateMastersAsync(master.id.ToString()));
        Assert.True(Net.Server.Projects[copy.id].Master && copy.id != master.id);
        var project = Net.Run(rds.CreateNewProject(Info(Unique("Site"))));
        var filled = Net.Run(rds.CopyMasterToProject(master.id.ToString(), project.id.ToString()));
        Assert.Equal(project.id, filled.id);
        Assert.Contains("Restroom A", filled.specs.Select(s => s.name));
        // One of the master spec's drawings, copied into a new spec of the project.
        var kept = Net.Run(rds.CreateNewDrawingAsync(spec.id.ToString()));
        Net.Run(rds.CreateNewDrawingAsync(spec.id.ToString()));
        var query = new CopyMastersDrawingsToProjectQuery { specs = new[] { new CopyMastersDrawingsToProjectQuery.MastersSpecs {
            id = (int)spec.id, drawings = new[] { new CopyMastersDrawingsToProjectQuery.MastersSpecs.MastersDrawings { id = int.Parse(kept.id) } } } } };
        var copied = Net.Run(rds.CopyDrawingsFromMasterToProject(project.id.ToString(), query));
        Assert.Equal((project.id, "Restroom A"), (copied.projectId, copied.name));
        Assert.Equal(new[] { kept.name }, copied.drawings.Select(d => d.name));

        master.name = name + " B";
        Net.Run(rds.EditMastersAsync(master.id.ToString(), master));
        Assert.Equal(name + " B", Net.Run(rds.GetMastersProjectResponseAsync(master.id.ToString())).payload.project.project[0].name);
        Net.Run(rds.DeleteMastersSpecAsync(spec.id.ToString()));
        Net.Run(rds.DeleteMastersAsync(master.id.ToString()));
        Assert.False(Net.Server.Specs.ContainsKey(spec.id) || Net.Server.Projects.ContainsKey(master.id));
    }

    [Fact]
    public void SceneConfigsOfASpecAndOfAProjectLoadAsSaved()
    {
        var rds = Net.Scene();
        var spec = Net.Run(rds.CreateNewSpecAsync(Unique("Room")));
        var scene = new SpecSceneModel(spec.id.ToString()) { modifiedBy = 1001 };
        scene.drawingsInstances = new[] { new SpecSceneModel.DrawingInstanceModel { drawingId = "7", drawingInstanceId = "0", drawingPosition = new Vector3(1, 0, 2) } };
        Net.Run(rds.SaveSpecConfigRemotelyAsync(scene));
        var loaded = Net.Run(rds.GetSpecDORRATECConfigAsync(spec.id.ToString())).config;
        Assert.Equal(("7", new Vector3(1, 0, 2)), (loaded.drawingsInstances[0].drawingId, loaded.drawingsInstances[0].drawingPosition));

        var project = Net.Run(rds.CreateNewProject(Info(Unique("Floor"))));
        var rooms = new ProjectSceneModel(project.id.ToString()) { lastRoomId = 3, roomDefinition = new[] { new RoomDefinitionJson { roomName = "Lobby", roomId = "3" } } };
        Net.Run(rds.SaveProjectConfigRemotelyAsync(rooms));
        var back = Assert.Single(Net.Run(rds.GetProjectDORRATECConfigAsync(project.id.ToString())).config);
        Assert.Equal((3, "Lobby"), (back.lastRoomId, back.roomDefinition[0].roomName));
    }

    [Fact]
    public void DrawingsAreCreatedPatchedReadWithTheirSpecAndDeleted()
    {
        var rds = Net.Scene();
        var spec = Net.Run(rds.CreateNewSpecAsync(Unique("Bath")));
        var drawing = Net.Run(rds.CreateNewDrawingAsync(spec.id.ToString()));
        Assert.Equal(drawing.id, (string)Net.Server.Specs[spec.id].Data["drawings"][0]["id"]);

        drawing.name = "Vanity";
        drawing.products = new[] { Net.Run(rds.GetProductAsync("41002")) };
        Net.Run(rds.PatchDrawingAsync(spec.id.ToString(), drawing.id, drawing.drawingPatchResult()));
        var back = Net.Run(rds.GetDrawingAsync(spec.id.ToString(), drawing.id));
        Assert.Equal(("Vanity", 41002L), (back.name, back.products[0].id));
        Net.Run(rds.GetSpecAsync(spec.id.ToString()));
        Assert.Equal("AR-100-C", rds.GetProductResultFromSpec("41002").productNumber);

        Net.Run(rds.DeleteDrawingAsync(spec.id.ToString(), drawing.id));
        Assert.Empty(Net.Server.Specs[spec.id].Data["drawings"].AsArray());
    }

    [Fact]
    public void ValidationNamesTheMissingCategoriesWithFiltersThatFindWhatFits()
    {
        var rds = Net.Scene();
        SpecBuilder.Instance.currentSpec = Net.Run(rds.CreateNewSpecAsync(Unique("Washroom")));
        var drawing = new SpecResult.SpecDrawing { id = "1", products = new[] { Net.Run(rds.GetProductAsync("41002")) } };

        var answer = Net.Run(rds.ValidateDrawing(drawing, null, false, false));
        Assert.Equal(new long[] { 2202, 2203 }, answer.missing.Select(m => m.category.id).OrderBy(id => id));
        Assert.Contains(1003L, Net.Run(rds.ValidateDrawing(drawing, null, true, false)).missing.Select(m => m.category.id));
        var faucet = Assert.Single(Net.Run(rds.ValidateDrawing(drawing, "2202", false, false)).missing);

        string query = RequestQueries.CombineValidateFiltersWithCategoryFilters(faucet.filters, new List<CategoryFilterResult>());
        var fitting = Net.Run(rds.SearchProductsAsync(query, CancellationToken.None));
        Assert.Equal(new[] { "FL-200-DB", "FL-200-DC" }, fitting.Select(p => p.productNumber).OrderBy(n => n));
    }
}
