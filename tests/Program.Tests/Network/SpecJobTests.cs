/*
 * Exercises the spec side of RemoteDataService: specs, projects, masters, saved scene configs,
 * drawings and drawing validation. Each test creates its records under names from TestHost.Unique
 * and checks them both through the service and directly in TestHost.Server's Specs and Projects,
 * so the request and what the server stored are both covered. Masters live in Projects with Master
 * set, and their specs are kept in Specs.
 */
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
    /// <summary>
    /// Area is sent as the string "1200" and the location as a country only, with no province or
    /// city.
    /// </summary>
    static ProjectInfo Info(string name) => new ProjectInfo { name = name, bidDate = "2024-05-01", area = "1200", address = "1 Main St",
        countryId = 6251999, countryValue = "Canada", collaborators = new CollaboratorInfo[0] };

    [Fact]
    public void SpecsAreCreatedFoundPagedRenamedReadAndDeleted()
    {
        var rds = Net.Scene();
        // Creating a spec also records a New Spec Created analytics event on the server.
        string name = TestHost.Unique("Kitchen");
        var spec = TestHost.Await(rds.CreateNewSpecAsync(name));
        Assert.Equal(name, (string)TestHost.Server.Specs[spec.id].Data["name"]);
        Assert.Contains(TestHost.Server.AnalyticsEvents, e => e.ToJsonString().Contains("New Spec Created"));

        // Page size 10 at offset 0; the unique name keeps every other spec out.
        Assert.Equal(spec.id, Assert.Single(TestHost.Await(rds.GetSpecsByNameAsync(10, 0, name)).specs).id);
        // A page of size 1: count is the total over all pages, the non-master specs of office 101,
        // and hasNextPage holds exactly when there is more than one.
        var page = TestHost.Await(rds.GetAllSpecsAsync(1, 0));
        Assert.Equal(TestHost.Server.Specs.Values.Count(s => !s.Master && s.OfficeId == 101), page.count);
        Assert.Equal(page.count > 1, page.hasNextPage);

        // The third argument is false here and true for the master's spec below.
        TestHost.Await(rds.RenameSpecAsync(spec.id.ToString(), name + " B", false));
        Assert.Equal(name + " B", TestHost.Await(rds.GetSpecAsync(spec.id.ToString())).name);
        TestHost.Await(rds.DeleteSpecAsync(spec.id.ToString()));
        Assert.False(TestHost.Server.Specs.ContainsKey(spec.id));
    }

    [Fact]
    public void ProjectsAreCreatedFoundEditedGivenASpecAndDeleted()
    {
        var rds = Net.Scene();
        string name = TestHost.Unique("Tower");
        // With no province or city chosen, both are stored as null, and the area string comes back
        // as the long 1200.
        var project = TestHost.Await(rds.CreateNewProject(Info(name)));
        // No province or city chosen: none sent.
        var location = TestHost.Server.Projects[project.id].Data["location"];
        Assert.Equal(("Canada", null, null, 1200L), ((string)location["country"]["value"], location["province"], location["city"], project.area));
        Assert.Equal(project.id, Assert.Single(TestHost.Await(rds.GetProjectsByNameAsync(10, 0, name)).projects).id);

        project.name = name + " B";
        TestHost.Await(rds.EditProjectAsync(project.id.ToString(), project));
        Assert.Equal(name + " B", TestHost.Await(rds.GetProjectAsync(project.id.ToString())).name);

        var spec = TestHost.Await(rds.CreateNewSpecAsync("Lobby"));
        // LinkSpecToProject returns true once the spec belongs to the project, which then lists
        // it.
        Assert.True(TestHost.Await(rds.LinkSpecToProject(spec.id.ToString(), project.id.ToString())));
        Assert.Contains(spec.id, TestHost.Await(rds.GetSpecsByProjectAsync(10, 0, project.id.ToString())).specs.Select(s => s.id));
        // By name within the project: not its other spec, nor a lobby of no project.
        Assert.True(TestHost.Await(rds.LinkSpecToProject(TestHost.Await(rds.CreateNewSpecAsync("Stair")).id.ToString(), project.id.ToString())));
        TestHost.Await(rds.CreateNewSpecAsync("Lobby"));
        Assert.Equal(spec.id, Assert.Single(TestHost.Await(rds.GetSpecsByProjectAndNameAsync(project.id.ToString(), 10, 0, "lob")).specs).id);

        TestHost.Await(rds.DeleteProjectAsync(project.id.ToString()));
        Assert.False(TestHost.Server.Projects.ContainsKey(project.id));
    }

    [Fact]
    public void MastersGetSpecsAreDuplicatedCopiedToAProjectEditedAndDeleted()
    {
        var rds = Net.Scene();
        string name = TestHost.Unique("Template");
        // CreateNewMasters stores a project with Master set.
        var master = TestHost.Await(rds.CreateNewMasters(Info(name)));
        Assert.True(TestHost.Server.Projects[master.id].Master);
        // A master's spec is read with GetMastersSpecAsync, and RenameSpecAsync takes true for it.
        var spec = TestHost.Await(rds.AddSpecToMasterAsync("Restroom", master.id.ToString()));
        TestHost.Await(rds.RenameSpecAsync(spec.id.ToString(), "Restroom A", true));
        Assert.Equal("Restroom A", TestHost.Await(rds.GetMastersSpecAsync(spec.id.ToString())).name);
        Assert.Equal(master.id, Assert.Single(TestHost.Await(rds.GetMastersProjectsAsync(10, 0, name)).projects).id);

        // Duplicating gives a new master with its own id.
        var copy = TestHost.Await(rds.DuplicateMastersAsync(master.id.ToString()));
        Assert.True(TestHost.Server.Projects[copy.id].Master && copy.id != master.id);
        var project = TestHost.Await(rds.CreateNewProject(Info(TestHost.Unique("Site"))));
        // CopyMasterToProject fills the existing project and returns it under the project's id
        // with the master's specs.
        var filled = TestHost.Await(rds.CopyMasterToProject(master.id.ToString(), project.id.ToString()));
        Assert.Equal(project.id, filled.id);
        Assert.Contains("Restroom A", filled.specs.Select(s => s.name));
        // One of the master spec's drawings, copied into a new spec of the project.
        var kept = TestHost.Await(rds.CreateNewDrawingAsync(spec.id.ToString()));
        TestHost.Await(rds.CreateNewDrawingAsync(spec.id.ToString()));
        var query = new CopyMastersDrawingsToProjectQuery { specs = new[] { new CopyMastersDrawingsToProjectQuery.MastersSpecs {
            id = (int)spec.id, drawings = new[] { new CopyMastersDrawingsToProjectQuery.MastersSpecs.MastersDrawings { id = int.Parse(kept.id) } } } } };
        // The result is a new spec named like the master's, inside the project, holding only the
        // chosen drawing.
        var copied = TestHost.Await(rds.CopyDrawingsFromMasterToProject(project.id.ToString(), query));
        Assert.Equal((project.id, "Restroom A"), (copied.projectId, copied.name));
        Assert.Equal(new[] { kept.name }, copied.drawings.Select(d => d.name));

        master.name = name + " B";
        TestHost.Await(rds.EditMastersAsync(master.id.ToString(), master));
        // Read back through the nested payload, where the renamed master is the first project.
        Assert.Equal(name + " B", TestHost.Await(rds.GetMastersProjectResponseAsync(master.id.ToString())).payload.project.project[0].name);
        // The master's spec is deleted before the master, and neither remains afterwards.
        TestHost.Await(rds.DeleteMastersSpecAsync(spec.id.ToString()));
        TestHost.Await(rds.DeleteMastersAsync(master.id.ToString()));
        Assert.False(TestHost.Server.Specs.ContainsKey(spec.id) || TestHost.Server.Projects.ContainsKey(master.id));
    }

    [Fact]
    public void SceneConfigsOfASpecAndOfAProjectLoadAsSaved()
    {
        var rds = Net.Scene();
        var spec = TestHost.Await(rds.CreateNewSpecAsync(TestHost.Unique("Room")));
        // A scene for the new spec with one drawing instance; saving and reading it back must
        // return its drawing id and position.
        var scene = new SpecSceneModel(spec.id.ToString()) { modifiedBy = 1001 };
        scene.drawingsInstances = new[] { new SpecSceneModel.DrawingInstanceModel { drawingId = "7", drawingInstanceId = "0", drawingPosition = new Vector3(1, 0, 2) } };
        TestHost.Await(rds.SaveSpecConfigRemotelyAsync(scene));
        var loaded = TestHost.Await(rds.GetSpecDORRATECConfigAsync(spec.id.ToString())).config;
        Assert.Equal(("7", new Vector3(1, 0, 2)), (loaded.drawingsInstances[0].drawingId, loaded.drawingsInstances[0].drawingPosition));

        var project = TestHost.Await(rds.CreateNewProject(Info(TestHost.Unique("Floor"))));
        // lastRoomId and one room definition for the project's scene.
        var rooms = new ProjectSceneModel(project.id.ToString()) { lastRoomId = 3, roomDefinition = new[] { new RoomDefinitionJson { roomName = "Lobby", roomId = "3" } } };
        TestHost.Await(rds.SaveProjectConfigRemotelyAsync(rooms));
        // The project config comes back as a list holding exactly one entry.
        var back = Assert.Single(TestHost.Await(rds.GetProjectDORRATECConfigAsync(project.id.ToString())).config);
        Assert.Equal((3, "Lobby"), (back.lastRoomId, back.roomDefinition[0].roomName));
    }

    [Fact]
    public void DrawingsAreCreatedPatchedReadWithTheirSpecAndDeleted()
    {
        var rds = Net.Scene();
        var spec = TestHost.Await(rds.CreateNewSpecAsync(TestHost.Unique("Bath")));
        var drawing = TestHost.Await(rds.CreateNewDrawingAsync(spec.id.ToString()));
        // The new drawing becomes the first of the spec's stored drawings, under the same id.
        Assert.Equal(drawing.id, (string)TestHost.Server.Specs[spec.id].Data["drawings"][0]["id"]);

        drawing.name = "Vanity";
        drawing.products = new[] { TestHost.Await(rds.GetProductAsync("41002")) };
        // drawingPatchResult sends the renamed drawing with its product.
        TestHost.Await(rds.PatchDrawingAsync(spec.id.ToString(), drawing.id, drawing.drawingPatchResult()));
        var back = TestHost.Await(rds.GetDrawingAsync(spec.id.ToString(), drawing.id));
        Assert.Equal(("Vanity", 41002L), (back.name, back.products[0].id));
        // Reading the spec fills the store behind GetProductResultFromSpec, where 41002 is then
        // found with number AR-100-C.
        TestHost.Await(rds.GetSpecAsync(spec.id.ToString()));
        Assert.Equal("AR-100-C", rds.GetProductResultFromSpec("41002").productNumber);

        TestHost.Await(rds.DeleteDrawingAsync(spec.id.ToString(), drawing.id));
        Assert.Empty(TestHost.Server.Specs[spec.id].Data["drawings"].AsArray());
    }

    [Fact]
    public void ValidationNamesTheMissingCategoriesWithFiltersThatFindWhatFits()
    {
        var rds = Net.Scene();
        // SpecBuilder's current spec is set to a new spec before validating.
        SpecBuilder.Instance.currentSpec = TestHost.Await(rds.CreateNewSpecAsync(TestHost.Unique("Washroom")));
        var drawing = new SpecResult.SpecDrawing { id = "1", products = new[] { TestHost.Await(rds.GetProductAsync("41002")) } };

        // With no category and both flags false, a lone 41002 lacks categories 2202 and 2203.
        var answer = TestHost.Await(rds.ValidateDrawing(drawing, null, false, false));
        Assert.Equal(new long[] { 2202, 2203 }, answer.missing.Select(m => m.category.id).OrderBy(id => id));
        // With the third argument true, category 1003 is among the missing ones as well.
        Assert.Contains(1003L, TestHost.Await(rds.ValidateDrawing(drawing, null, true, false)).missing.Select(m => m.category.id));
        // Naming category 2202 narrows the answer to that one missing category with its filters.
        var faucet = Assert.Single(TestHost.Await(rds.ValidateDrawing(drawing, "2202", false, false)).missing);

        // Its filters combined with no extra category filters form a product search that finds the
        // two faucets.
        string query = RequestQueries.CombineValidateFiltersWithCategoryFilters(faucet.filters, new List<CategoryFilterResult>());
        var fitting = TestHost.Await(rds.SearchProductsAsync(query, CancellationToken.None));
        Assert.Equal(new[] { "FL-200-DB", "FL-200-DC" }, fitting.Select(p => p.productNumber).OrderBy(n => n));
    }
}
