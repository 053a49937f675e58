/*
 * Drives a list of modules and keeps a static registry that maps a type to an instance or a
 * factory. Start runs a two-phase setup. Every module first registers what it provides, then each
 * module's OnInit is awaited in list order, so any module can look up instances from modules later
 * in the list. Update calls OnUpdate on each non-null module every frame. Because Start is async,
 * Update can run on later frames while an OnInit is still pending.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class ATApplication : MonoBehaviour
{
    /// <summary>
    /// List order sets the order of both the registration pass and the initialization pass.
    /// </summary>
    public List<ATModule> modules;

    /// <summary>
    /// Static, so the registry is shared by every ATApplication and lives as long as the process.
    /// Each value is a binding that returns either a stored object or a fresh factory result.
    /// </summary>
    private static Dictionary<Type, RegisteredBinding> registeredInstances = new Dictionary<Type, RegisteredBinding>();

    private async void Start()
    {
        // Awaiting here returns control to Unity, so frames keep running while modules initialize.
        var initialized = await InitializeAssetTool();
    }

    private void Update()
    {
        foreach (var module in modules)
        {
            if (module != null) { module.OnUpdate(); }
        }
    }

    /// <summary>
    /// Inits all modules and resolves their dependancies
    /// </summary>
    private async Task<bool> InitializeAssetTool()
    {
        // A failed module does not stop the ones after it; this flag only records whether any of
        // them failed.
        var modulesInitialized = true;
        //Register modules in order
        foreach (var module in modules)
        {
            // All registrations finish before the first OnInit, so OnInit code can resolve
            // instances from any module.
            module.RegisterInstances();
            Debug.Log("Registered " + module.name);
        }
        //Initialize the modules in order called
        foreach (var module in modules)
        {
            // Each OnInit is awaited before the next one starts, so initialization is strictly
            // sequential.
            var sucessfulInit = await module.OnInit();
            if (!sucessfulInit)
            {
                modulesInitialized = false;
                Debug.LogError("MODULE INITIALIZATION FAILED: " + module.name);
            }
            else
            {
                Debug.Log("MODULE INITIALIZED: " + module.name);
            }
        }

        return modulesInitialized;
    }

    /// <summary>
    /// Stores t under an explicit key instead of typeof(T), so lookups must use derivedType as
    /// their type argument. A duplicate key logs an error and keeps the first binding.
    /// </summary>
    public static void RegisterInstance<T>(Type derivedType, T t) where T : class
    {
        if (!registeredInstances.ContainsKey(derivedType))
        {
            registeredInstances.Add(derivedType, new SingletonBinding<T> { instance = t });
        }
        else
        {
            Debug.LogError($"type {derivedType.Name} is already registered");
        }
    }

    /// <summary>
    /// The key is the compile-time T, not the runtime type, so RegisterInstance(this) from ATLogin
    /// is found with GetInstance&lt;ATLogin&gt;().
    /// </summary>
    public static void RegisterInstance<T>(T t) where T : class
    {
        if (!registeredInstances.ContainsKey(typeof(T)))
        {
            registeredInstances.Add(typeof(T), new SingletonBinding<T> { instance = t });
        }
        else
        {
            Debug.LogError($"type {typeof(T).Name} is already registered");
        }
    }

    /// <summary>
    /// The factory runs on every lookup, so each GetInstance call may return a new object.
    /// </summary>
    public static void RegisterFactory<T>(Func<T> factory) where T : class
    {
        if (!registeredInstances.ContainsKey(typeof(T)))
        {
            registeredInstances.Add(typeof(T), new FactoryBinding<T> { instance = factory });
        }
        else
        {
            Debug.LogError($"type {typeof(T).Name} is already registered");
        }
    }

    public static T GetInstance<T>() where T : class
    {
        if (registeredInstances.ContainsKey(typeof(T)))
        {
            // The as cast yields null if the stored object is not a T, which can happen with the
            // derivedType overload.
            return registeredInstances[typeof(T)].GetInstance() as T;
        }
        else
        {
            Debug.LogError($"type {typeof(T).Name} is not registered");
            return default;
        }
    }

    /// <summary>
    /// Returns false when the type is missing and also when the binding yields null or a non-T
    /// object, but it logs only in the missing case.
    /// </summary>
    public static bool TryGetInstance<T>(out T instance) where T : class
    {
        instance = default;
        if (registeredInstances.ContainsKey(typeof(T)))
        {
            var binding = registeredInstances[typeof(T)];
            instance = binding.GetInstance() as T;
        }
        else
        {
            Debug.LogError($"type {typeof(T).Name} is not registered");
        }

        return instance != null;
    }

    public static bool TryGetInstances<T, S>(out T instance1, out S instance2) where T : class where S : class
    {
        instance1 = default;
        instance2 = default;

        // Both lookups run even if the first fails, so each missing type logs its own error.
        var instance1found = TryGetInstance(out instance1);
        var instance2found = TryGetInstance(out instance2);

        return instance1found && instance2found;
    }

    private class RegisteredBinding
    {
        /// <summary>
        /// The base binding yields null; the two subclasses override it.
        /// </summary>
        public virtual object GetInstance() { return null; }
    }

    private class SingletonBinding<T> : RegisteredBinding where T : class
    {
        public T instance;

        public override object GetInstance() { return instance; }
    }

    private class FactoryBinding<T> : RegisteredBinding where T : class
    {
        public Func<T> instance;

        /// <summary>
        /// Calls the stored factory each time, with no caching.
        /// </summary>
        public override object GetInstance() { return instance(); }
    }
}
