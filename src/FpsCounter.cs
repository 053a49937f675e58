/*
 * Measures frame rate over repeating intervals in a coroutine and writes frames per second and
 * milliseconds per frame to a text label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class FpsCounter : MonoBehaviour
{
    public float updateInterval;

    public float fps;
    public float ms;
    private float timeDelta;
    private float frameCountDelta;
    private float timePrev;
    private float frameCountPrev;
    public TextMeshProUGUI fpsText;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(CountFps());
    }

    IEnumerator CountFps()
    {
        while (true)
        {
            // starting
            timePrev = Time.realtimeSinceStartup;
            // Elapsed time is taken from real time, so time scaling does not change the measured
            // rate.
            frameCountPrev = Time.frameCount;
            // after a while...
            yield return new WaitForSeconds(updateInterval);
            // calculate something...
            timeDelta = Time.realtimeSinceStartup - timePrev;
            frameCountDelta = Time.frameCount - frameCountPrev;
            // Example: 30 frames over 0.5 s gives 60 fps and 16.67 ms, shown truncated as "fps: 60
            // | 16 ms".
            fps = frameCountDelta / timeDelta;
            ms = 1.0f / fps * 1000.0f;
            fpsText.text = "fps: " + ((int)fps).ToString() + " | " + ((int)ms).ToString() + " ms";
        }
    }
}
