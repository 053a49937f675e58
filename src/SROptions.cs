using System;
using System.ComponentModel;
using SRDebugger;
using SRDebugger.Internal;
using SRF.Service;
using UnityEngine;
using UnityEngine.Scripting;
using DORRATEC;

/// <summary>
/// Preserve stops code stripping from removing this class, which is only reached through reflection
/// and a runtime hook.
/// </summary>
[Preserve]
public class SROptions : INotifyPropertyChanged
{
    private static SROptions _current;

    /// <summary>
    /// Gets the active instance of SROptions.
    /// </summary>
    public static SROptions Current
    {
        get { return _current; }
    }

    /// <summary>
    /// Runs automatically after the scene loads and registers the single instance with the
    /// debugger's options panel.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void OnStartup()
    {
        _current = new SROptions();
        SRServiceManager.GetService<InternalOptionsRegistry>().AddOptionContainer(Current);
    }

    public event SROptionsPropertyChanged PropertyChanged;
    
    public void OnPropertyChanged(string propertyName)
    {
        if (this.PropertyChanged != null)
        {
            // Both the typed event and the interface event are raised, so either kind of
            // subscriber is notified.
            this.PropertyChanged(this, propertyName);
        }

        if (this.InterfacePropertyChangedEventHandler != null)
        {
            this.InterfacePropertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    private event PropertyChangedEventHandler InterfacePropertyChangedEventHandler;

    /// <summary>
    /// The interface event is implemented explicitly so the public PropertyChanged name can keep
    /// SRDebugger's delegate type.
    /// </summary>
    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
    {
        add { this.InterfacePropertyChangedEventHandler += value; }
        remove { this.InterfacePropertyChangedEventHandler -= value; }
    }


    /// <summary>
    /// Gets or sets whether drawings that have not been processed for final presentation are shown
    /// </summary>
    [CategoryAttribute("Utilities")]
    public bool ShowDrafts
    {
        get { return this.showDrafts; }
        set
        {
            showDrafts = value;
            OnPropertyChanged("ShowDrafts");
        }
    }

    /// <summary>
    /// Gets or sets whether only drawings that have not been processed for final presentation are shown
    /// </summary>
    [CategoryAttribute("Utilities")]
    public bool ShowOnlyDrafts
    {
        get { return this.showOnlyDrafts; }
        set
        {
            showOnlyDrafts = value;
            // This raises the notification under "ShowDrafts", so listeners of "ShowOnlyDrafts"
            // are not notified.
            OnPropertyChanged("ShowDrafts");
        }
    }

    private bool showDrafts;
    private bool showOnlyDrafts;

    /// <summary>
    /// Takes HD Image 
    /// </summary>
    [CategoryAttribute("Utilities")]
    public void TakeHDImage()
    {
        // Throws if no object named PNL_Main exists or it lacks a MainScreenController.
        var mainScreenController = GameObject.Find("PNL_Main").GetComponent<MainScreenController>();
        mainScreenController.OnTakeScreenshotButtonPressedHD();
    }

    #region Designer Data Types

    /// <summary>
    /// Specify an alternate Display Name for a property or method.
    /// This can contain spaces or most punctuation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public DisplayNameAttribute(string displayName) : base(displayName)
        {
        }
    }

    /// <summary>
    /// Used to specify the "step" value for a numeric property. The step value is generally the value
    /// that is added or subtracted when the user uses the increment/decrement controls.
    /// </summary>
    /// <remarks>
    /// This does not restrict the control to multiples of the step value but denotes
    /// the ideal value to increment or decrement by. For example, a <see cref="float"/> property may return many decimal places but
    /// a more user friendly step value would be to increment by 0.05.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : SRDebugger.IncrementAttribute
    {
        public IncrementAttribute(double increment) : base(increment)
        {
        }
    }

    /// <summary>
    /// Restrict a numeric property to only accept values within the specified range.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : SRDebugger.NumberRangeAttribute
    {
        public NumberRangeAttribute(double min, double max) : base(min, max)
        {
        }
    }

    /// <summary>
    /// Specify the sort order for this property or method.
    /// Higher priority items are shown before others, otherwise sort order is alphabetical.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : SRDebugger.SortAttribute
    {
        public SortAttribute(int priority) : base(priority)
        {
        }
    }

    #endregion
}
