/*
 * Advances a looping time-of-day value every frame and uses it to turn and dim the Light on the
 * object named "Sun" and to blend the scene's ambient colour and strength. Other components read
 * timeOfDay or isNight through the static Instance.
 */
using UnityEngine;

public class DayNightCycle : MonoBehaviour
{
    public static DayNightCycle Instance { get; private set; }

    public float dayLength = 120f; // seconds per full day
    public float timeOfDay = 0.25f; // 0=midnight, 0.25=sunrise,0.5=noon,0.75=sunset

    Light sun;

    Color dayAmbient = new Color(0.45f, 0.50f, 0.65f);
    Color nightAmbient = new Color(0.15f, 0.15f, 0.25f);

    void Awake()
    {
        // A second copy destroys its whole GameObject, so the first one to wake stays the
        // instance.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        sun = GameObject.Find("Sun")?.GetComponent<Light>();
    }

    void Update()
    {
        // With dayLength 120, a 60 fps frame adds about 0.00014. Subtracting 1 rather than zeroing
        // carries any overshoot into the next day.
        timeOfDay += Time.deltaTime / dayLength;
        if (timeOfDay >= 1f) timeOfDay -= 1f;

        ApplyLighting();
    }

    void ApplyLighting()
    {
        if (sun == null) return;
        // Zero degrees at sunrise (0.25), 90 (overhead) at noon and 180 at sunset (0.75).
        float sunAngle = (timeOfDay - 0.25f) * 360f;
        sun.transform.rotation = Quaternion.Euler(sunAngle, -30f, 0f);

        // dayT is 1 at noon and falls to 0 once timeOfDay is a third of a day from noon. At
        // sunrise (0.25), 1 - 0.25*3 gives 0.25, so the light is still partly lit.
        float dayT = Mathf.Clamp01(1f - Mathf.Abs(timeOfDay - 0.5f) * 3f);
        sun.intensity = Mathf.Lerp(0.1f, 1.1f, dayT);

        RenderSettings.ambientLight = Color.Lerp(nightAmbient, dayAmbient, dayT);
        RenderSettings.ambientIntensity = Mathf.Lerp(0.3f, 0.6f, dayT);
    }

    /// <summary>
    /// On a 24-hour scale this is before 4.8h or after 20.4h.
    /// </summary>
    public bool isNight => timeOfDay < 0.2f || timeOfDay > 0.85f;
}
