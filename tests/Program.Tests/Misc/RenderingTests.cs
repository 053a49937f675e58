using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// The room's rendering helpers: the selection outline (a selected object moves to the OverUI
/// layer the glow camera draws, and back to its own layer when deselected) and the room's
/// reflection probe, put at the floor's centre when a spec loads, and the probe that follows the
/// camera mirrored below the floor; combining a model's children into one mesh with a submesh for
/// each material.
/// </summary>
public class RenderingTests
{
    [Fact]
    public void TheClickedWallGlowsUntilItIsDeselected()
    {
        Misc.OpenRoom();
        // Zoomed in to the room's centre, the back wall straight ahead.
        for (int i = 0; i < 10; i++) TestHost.Run("scroll 5");
        TestHost.Run("wait 2");
        var layers = GameObject.FindGameObjectsWithTag("Wall").ToDictionary(w => w, w => w.layer);

        TestHost.Run("mouse 960 540", "mouse 960 540 0", "wait");
        var wall = layers.Keys.Single(w => w.layer != layers[w]);
        Assert.Equal(LayerMask.NameToLayer("OverUI"), wall.layer);

        TestHost.Run("mouse 960 540 1", "wait");
        Assert.Equal(layers[wall], wall.layer);
    }

    [Fact]
    public void TheRoomsReflectionProbeStandsAtTheFloorsCentre()
    {
        Misc.OpenRoom();

        var centre = MeshCreator.instance.GetCenterOfFloor();
        Assert.Equal(new Vector3(centre.x, 0.9f, centre.z), ReflectionsRendering.Instance.roomCenterReflectionProbe.transform.position);
    }

    [Fact]
    public void TheCameraFollowingProbeMirrorsTheCameraBelowTheFloor()
    {
        Misc.OpenRoom();
        var probe = ReflectionsRendering.Instance.cameraFollowReflectionProbe.transform;
        Vector3 Mirrored()
        {
            var camera = Camera.main.transform.position;
            return new Vector3(camera.x, -camera.y, camera.z);
        }
        Assert.True(Vector3.Distance(Mirrored(), probe.position) < 0.001f, probe.position.ToString());

        // Zoomed in, it follows.
        var before = probe.position;
        TestHost.Run("scroll 5", "wait 2");
        Assert.True(Vector3.Distance(before, probe.position) > 0.5f, probe.position.ToString());
        Assert.True(Vector3.Distance(Mirrored(), probe.position) < 0.001f, probe.position.ToString());
    }

    [Fact]
    public void CombinedChildrenKeepASubmeshAndTheMaterialOfEachMaterial()
    {
        EngineHost.Reset();
        Material a = new Material(Shader.Find("Standard")) { name = "A" }, b = new Material(a) { name = "B" };
        Mesh Triangle() => new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
        GameObject Part(Transform parent, Mesh mesh, params Material[] materials)
        {
            var part = new GameObject("Part");
            part.transform.SetParent(parent);
            part.AddComponent<MeshFilter>().sharedMesh = mesh;
            part.AddComponent<MeshRenderer>().sharedMaterials = materials;
            return part;
        }
        var twoSubmeshes = new Mesh();
        twoSubmeshes.CombineMeshes(new[] { new CombineInstance { mesh = Triangle() }, new CombineInstance { mesh = Triangle() } }, false, false);
        // A bare root, and one with a mesh and renderer of its own (its triangle in A).
        var roots = new[] { (root: new GameObject("Bare"), triangles: 9), (root: Part(null, Triangle(), a), triangles: 12) };
        foreach (var (root, _) in roots)
        {
            Part(root.transform, twoSubmeshes, a, b);
            Part(root.transform, Triangle(), b);
            root.AddComponent<CombineChildrenBehaviour>();
        }

        EngineHost.Frame();

        foreach (var (root, triangles) in roots)
        {
            var mesh = root.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal((2, triangles), (mesh.subMeshCount, mesh.triangles.Length));
            Assert.Equal(new[] { "A", "B" }, root.GetComponent<MeshRenderer>().sharedMaterials.Select(m => m.name));
        }
    }
}
