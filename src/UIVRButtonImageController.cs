/*
 * Switches a button's sprite and tooltip between VR and first-person versions depending on whether
 * the VR input manager reports a headset. The check runs at Start and each time an XR input device
 * connects, while the component is enabled.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

public class UIVRButtonImageController : MonoBehaviour
{
    public VRInputManager vrInputManager;
    private bool vrEnabled = false;
    public Sprite vrButtonSprite;
    public Sprite fpvButtonSprite;
    private Image buttonImage;
    public UITooltipController tooltipController;
    [Space(10)] public LocalizedString vrTooltipText;
	[Space(10)] public LocalizedString fpvTooltipText;
	/// <summary>
	/// The Image is taken from this GameObject in Awake, before Start first calls SetImage.
	/// </summary>
	private void Awake()
    {
        buttonImage = GetComponent<Image>();
    }

    private void OnEnable()
    {
        InputDevices.deviceConnected += SetImage;
    }
    private void OnDisable()
    {
        InputDevices.deviceConnected -= SetImage;
    }
    private void Start()
    {
        SetImage();
    }

    /// <summary>
    /// This parameterless version assigns the tooltip's localizedString.
    /// </summary>
    public void SetImage()
    {
        vrEnabled = vrInputManager.CheckHeadsetStatus();
        if (vrEnabled)
        {
            buttonImage.sprite = vrButtonSprite;
            tooltipController.localizedString = vrTooltipText;
        }
        else
        {
            buttonImage.sprite = fpvButtonSprite;
            tooltipController.localizedString = fpvTooltipText;
        }
    }

    /// <summary>
    /// The device-connected handler ignores the device passed to it and sets tooltipText rather
    /// than localizedString.
    /// </summary>
    void SetImage(InputDevice inputDevice)
    {
        vrEnabled = vrInputManager.CheckHeadsetStatus();
        if (vrEnabled)
        {
            buttonImage.sprite = vrButtonSprite;
            tooltipController.tooltipText = vrTooltipText;
        }
        else
        {
            buttonImage.sprite = fpvButtonSprite;
            tooltipController.tooltipText = fpvTooltipText;
        }
    }
}
