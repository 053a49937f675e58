/*
 * Base for modules: ATApplication calls RegisterInstances, then OnInit, then OnUpdate every frame.
 */
using System.Threading.Tasks;
using UnityEngine;
using DORRATEC.NetworkService;

public abstract class ATModule : MonoBehaviour
{
    /// <summary>
    /// By default initialization succeeds at once.
    /// </summary>
    public virtual Task<bool> OnInit() { return Task.FromResult(true); }

    public virtual void OnUpdate()  { }

    public virtual void OnDispose() { }

    public virtual void RegisterInstances() { }
}
