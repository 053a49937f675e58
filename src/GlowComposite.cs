/*
 * Runs each rendered camera image through pass 0 of the hidden glow composite shader, which Awake
 * loads into a material.
 */
using UnityEngine;

[RequireComponent(typeof(Camera)), ExecuteInEditMode]
public class GlowComposite : MonoBehaviour
{
    private Material _compositeMat;
        
    void Awake()
    {
        _compositeMat = new Material(Shader.Find("Hidden/GlowComposite"));
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        Graphics.Blit(src, dst, _compositeMat, 0);
    }
}
