using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;
public class AppScratch
{
    [Fact]
    public void Explore()
    {
        var spec = MainSceneTests.Seed.Spec("Scratch Room", withPlacedDrawing: true);
        Shell.Open(spec);
        var cam = Camera.main;
        var d = SpecSceneManager.Instance.drawingsInScene[0];
        var s = $"cam {cam.transform.position} {cam.transform.eulerAngles} screen {Screen.width}x{Screen.height}\n";
        foreach (var c in Object.FindObjectsOfType<Collider>()) s += $"{c.name} tag={c.gameObject.tag} layer={c.gameObject.layer} center={c.bounds.center} size={c.bounds.size} screen={cam.WorldToScreenPoint(c.bounds.center)}\n";
        s += Shell.Run($"mouse {cam.WorldToScreenPoint(d.mainProduct.GetComponentInChildren<Collider>().bounds.center).x} {cam.WorldToScreenPoint(d.mainProduct.GetComponentInChildren<Collider>().bounds.center).y}");
        s += "hovered: " + Shell.Find<EventManager>().hoveredObject?.name;
        System.IO.File.WriteAllText("/tmp/apptests-scratch.txt", s);
    }
}
