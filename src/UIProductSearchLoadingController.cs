/*
 * Shows a localized status message and a progress bar during a product search. Each SetLog
 * overload does one of three things: replaces the message term and fills up to two named
 * parameters, sets the slider, or does both.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UIProductSearchLoadingController : MonoBehaviour
{
    [SerializeField] private Localize localizeLog;
    [SerializeField] private LocalizationParamsManager paramsManagerLog;
    [SerializeField] private Slider progressSlider;

    public void SetLog(string log, string param = null, string paramValue = null)
    {
        localizeLog.Term = log;

        if (!string.IsNullOrEmpty(param))
            paramsManagerLog.SetParameterValue(param, paramValue);
    }

    public void SetLog(string log, float value, float max, string param = null, string paramValue = null, string param2 = null, string paramValue2 = null)
    {
        localizeLog.Term = log;

        // A parameter is written only when its name is non-empty. The term is replaced regardless.
        if (!string.IsNullOrEmpty(param))
            paramsManagerLog.SetParameterValue(param, paramValue);
        if (!string.IsNullOrEmpty(param2))
            paramsManagerLog.SetParameterValue(param2, paramValue2);

        // The slider receives the fraction value / max, so 3 of 12 gives 0.25.
        progressSlider.value = value / max;
    }

    public void SetLog(float value, float max)
    {
        progressSlider.value = value / max;
    }
}
