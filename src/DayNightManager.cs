/*
 * Runs a looping day–night cycle on a 0 to 1 clock, where the first half is day and the second
 * half is night, each half lasting its own number of seconds. Each update pitches the sun from the
 * clock and smooths its intensity. On entering dawn, day, dusk or night, it eases ambient, fog,
 * light and sky colors toward that phase's set from DayNightHelper while cross-fading the sky
 * cylinder texture. NightStarted and DayStarted fire when the clock crosses each half, shadows
 * follow a saved preference that a toggle event flips, and the clock and period lengths go through
 * Save and Load.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class DayNightManager : ManagerBase, ISaveable, IPrefsSaveable
{
    #region FIELDS

    /// <summary>
    /// Seconds the day and night halves last; RefreshDayNightSeconds and Load overwrite these
    /// inspector values.
    /// </summary>
    public float secondsInADay = 30.0f;
    public float secondsInANight = 30.0f;

    GameObject sun;
    public bool IsShadowsOn { get; private set; }

    /// <summary>
    /// Seconds a phase's color transition takes.
    /// </summary>
    public float COLOR_LERP_TIME = 10;
    /// <summary>
    /// Sky cross-fade rate per second; 0.1 makes a texture swap take 10 seconds.
    /// </summary>
    float skyBlendSpeed = 0.1f;

    public Light sunLight;
    /// <summary>
    /// Clock in [0,1): 0 to 0.5 is day and above 0.5 is night; it wraps to 0 at 1.
    /// </summary>
    public float currentTimeOfDay;
    float sunInitialIntensity;
    float currentSunIntensity;

    /// <summary>
    /// Phase whose colors were last applied (0 dawn, 1 day, 2 dusk, 3 night); it keeps UpdateColors
    /// from restarting a transition every frame.
    /// </summary>
    int lastSetTimeOfDay = 0;
    /// <summary>
    /// Phase bounds on the clock: dawn spans 0.95 to 0.05 across the wrap, day 0.05 to 0.45, dusk
    /// 0.45 to 0.55, and night 0.55 to 0.95.
    /// </summary>
    const float END_OF_DAWN = 0.05f, END_OF_DAY = 0.45f, END_OF_DUSK = 0.55f, END_OF_NIGHT = 0.95f;

    /// <summary>
    /// Clock value where day hands over to night, and the length of each half of the cycle.
    /// </summary>
    const float END_OF_WHOLE_DAY = 0.5f;

    /// <summary>
    /// Seconds into the current color transition; at or above COLOR_LERP_TIME no blending runs.
    /// </summary>
    public float colorLerpTimer;
    Color targetAmbientColor, currentAmbientColor;
    Color targetFogColor, currentFogColor;
    Color targetLightColor, currentLightColor;
    Color targetSkyTopColor, targetSkyMidColor, targetSkyBottomColor;
    Color currentSkyTopColor, currentSkyMidColor, currentSkyBottomColor;

    Texture newTexture;
    bool skyCrossFadeTrigger = false;
    float skyCrossFader = 0f;
    Material skyCylinderMaterial;

    /// <summary>
    /// Exactly 0.5 still counts as day.
    /// </summary>
    public bool IsDay
    {
        get { return currentTimeOfDay <= END_OF_WHOLE_DAY; }
    }

    #endregion

    #region BASE METHODS

    public override void Initialize()
    {
        Reset();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

        ObserveEvent(EventId.GameViewToggled);
        ObserveEvent(EventId.ToggleShadowsOnOff);
        ObserveEvent(EventId.RemoteSettingsUpdated);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.RemoteSettingsUpdated:
                RefreshDayNightSeconds();
                break;

            case EventId.GameViewToggled:
                GameViewType gameViewType = args.GameViewType;
                // Fog is kept only in first-person view.
                RenderSettings.fog = gameViewType == GameViewType.FirstPersonView;
                break;

            case EventId.ToggleShadowsOnOff:
                IsShadowsOn = !IsShadowsOn;
                if (sunLight != null)
                {
                    sunLight.shadows = IsShadowsOn ? LightShadows.Hard : LightShadows.None;
                }
                SavePrefs();
                break;
        }
    }

    /// <summary>
    /// Shadows default to the advanced-graphics setting, a saved preference overrides that, and
    /// they are forced off when advanced graphics are not shown, so this order decides the result.
    /// </summary>
    public void Reset()
    {
        IsShadowsOn = DebugEngine.Instance.HasAdvancedGraphics();
        LoadPrefs();
        if (!DebugEngine.Instance.showAdvancedGraphics)
        {
            IsShadowsOn = false;
        }

        RenderSettings.ambientMode = AmbientMode.Trilight;
        RenderSettings.fog = DebugEngine.Instance.HasAdvancedGraphics() && Context.Me.IsGameActive;
        RenderSettings.fogMode = FogMode.Linear;
        RenderSettings.fogStartDistance = 31.5f;
        RenderSettings.fogEndDistance = 220.0f;
        RenderSettings.fogColor = DayNightHelper.Instance.dayFogColor;

        // The sun and its light are looked up once and cached; later Resets only reapply settings.
        if (sun == null)
        {
            sun = SceneObjectContainer.Instance.Light;
            sunLight = sun.GetComponent<Light>();
            sunInitialIntensity = sunLight.intensity;
            currentSunIntensity = sunInitialIntensity;
            if (sunLight != null)
            {
                sunLight.shadows = IsShadowsOn ? LightShadows.Hard : LightShadows.None;
            }
        }
        if (skyCylinderMaterial == null)
        {
            skyCylinderMaterial = SceneObjectContainer.Instance.SkyCylinder.GetComponent<Renderer>().sharedMaterial;
        }
        // The sky starts on the day texture, with dawn queued in the second slot at zero blend.
        skyCylinderMaterial.SetTexture("_MainTex", DayNightHelper.Instance.dayTexture);
        skyCylinderMaterial.SetTexture("_Texture2", DayNightHelper.Instance.dawnTexture);
        skyCylinderMaterial.SetFloat("_Blend", 0);

        RefreshDayNightSeconds();
        // Starting at 0 with lastSetTimeOfDay already at dawn and the lerp timer full means no
        // transition runs until the clock reaches 0.05 and the day colors begin.
        currentTimeOfDay = 0;
        lastSetTimeOfDay = 0;
        colorLerpTimer = COLOR_LERP_TIME;
    }

    private void RefreshDayNightSeconds()
    {
        // While Days is 0 or less, the day gets the extra seconds. Example: 60 seconds per day
        // with 30 extra gives a 90-second first day.
        secondsInADay = DebugEngine.Instance.gameSecsInDay + ((Context.Me.GameplayManager.Days <= 0) ? DebugEngine.Instance.extraGameSecsInFirstDay : 0);
        secondsInANight = DebugEngine.Instance.gameSecsInNight;
    }

    /// <summary>
    /// Resetting on destroy puts render settings and the sky material back to their starting state.
    /// </summary>
    public override void Destroy()
    {
        Reset();
        base.Destroy();
    }

    #endregion

    #region UPDATE METHODS

    public override void DoUpdate(float dt)
    {
        // The sun keeps updating even when the cycle is paused, so a debug time still positions
        // it.
        UpdateSun(dt);

        if (!DebugEngine.Instance.isDayNightEnabled)
        {
            currentTimeOfDay = DebugEngine.Instance.debugDayNightTime;
            return;
        }
        else
        {
            UpdateTime(dt);

            UpdateSkyTexture(dt);
        }
    }

    /// <summary>
    /// Moves _Blend from 0 toward 1. On reaching 1, the new texture becomes the main texture and
    /// the blend drops back to 0, so the sky keeps showing the same image.
    /// </summary>
    private void UpdateSkyTexture(float dt)
    {
        if (skyCrossFadeTrigger)
        {
            skyCrossFader += dt * skyBlendSpeed;
            skyCylinderMaterial.SetFloat("_Blend", skyCrossFader);

            if (skyCrossFader >= 1.0f)
            {
                skyCrossFadeTrigger = false;
                skyCrossFader = 0f;

                skyCylinderMaterial.SetTexture("_MainTex", newTexture);
                skyCylinderMaterial.SetFloat("_Blend", 0);
            }
        }
    }

    /// <summary>
    /// Loads the target into the second texture slot and starts the fade; the main texture changes
    /// only when UpdateSkyTexture finishes.
    /// </summary>
    private void CrossFadeSkyTexture(Texture curTexture)
    {
        newTexture = curTexture;
        skyCylinderMaterial.SetTexture("_Texture2", curTexture);
        skyCrossFadeTrigger = true;
    }

    public float GetTotalSecondsInCurrentPeriod()
    {
        return IsDay ? secondsInADay : secondsInANight;
    }

    /// <summary>
    /// Example: with a 30-second day at clock 0.25, 30 × 0.25 / 0.5 = 15 seconds; with a 40-second
    /// night at 0.75, 40 × 0.25 / 0.5 = 20 seconds.
    /// </summary>
    public float GetElapsedSecondsInCurrentPeriod()
    {
        var elapsedSeconds = 0f;
        // Each period covers half the cycle.
        if (IsDay)
        {
            elapsedSeconds = secondsInADay * currentTimeOfDay / END_OF_WHOLE_DAY;
        }
        else
        {
            elapsedSeconds = secondsInANight * (currentTimeOfDay - END_OF_WHOLE_DAY) / END_OF_WHOLE_DAY;
        }

        return elapsedSeconds;
    }

    private void UpdateTime(float dt)
    {
        float SecondsInPeriodOfDay = IsDay ? secondsInADay : secondsInANight;
        // Scales dt so a full half passes in that period's seconds. Example: a 30-second day with
        // dt 0.1 adds 0.1 / 30 × 0.5 ≈ 0.00167, and 300 such frames reach 0.5.
        float time = dt / SecondsInPeriodOfDay * END_OF_WHOLE_DAY;
        currentTimeOfDay += time;

        // night time!
        if (currentTimeOfDay > END_OF_WHOLE_DAY && currentTimeOfDay - time <= END_OF_WHOLE_DAY)
        {
            Context.Me.EventManager.SendEvent(EventId.NightStarted);
        }

        // day time!
        if (currentTimeOfDay > 1f && currentTimeOfDay - time <= 1f)
        {
            Context.Me.EventManager.SendEvent(EventId.DayStarted);
            // Period lengths are refreshed after DayStarted so the new day uses the current
            // settings.
            RefreshDayNightSeconds();
        }

        // Wrapping to exactly 0 drops any overshoot past 1.
        if (currentTimeOfDay >= 1.0f)
        {
            currentTimeOfDay = 0;
        }
    }

    private void UpdateSun(float dt)
    {
        float angle = 0.0f;
        if (IsDay) // DAY
        {
            angle = (currentTimeOfDay) * 180f + 45.0f; // 45 is sunrise, 135 is sunset
            // At clock 0.5 the day formula gives 135, which wraps to 45, the same pitch the night
            // starts from.
            if (angle >= 135)
            {
                angle -= 90;
            }
        }
        else // NIGHT
        {
            // Example: clock 0.75 gives 0.25 × 180 − 45 = 0, raised to 90; over the night the
            // pitch runs back from 135 to 45.
            angle = (1.0f - currentTimeOfDay) * 180f - 45.0f;
            if (angle <= 45)
            {
                angle += 90;
            }
        }
        sun.transform.eulerAngles = new Vector3(angle, -60f, 0.0f);

        UpdateColors(dt);

        // The resulting target is the full initial intensity during the day half and 30% of it
        // across the night half.
        float intensity = 1f;

        if (currentTimeOfDay >= END_OF_WHOLE_DAY && currentTimeOfDay <= 1)
        {
            intensity = 0.3f;
        }
        else if (currentTimeOfDay >= 0.9f)
        {
            intensity = Mathf.Clamp01((currentTimeOfDay - 0.23f) * 50.0f);
        }
        else if (currentTimeOfDay >= END_OF_WHOLE_DAY)
        {
            intensity = Mathf.Clamp01(1.0f - (currentTimeOfDay - 0.73f) * 50.0f);
        }

        // Each call closes 5% of the gap to the target, so changes ease in over many frames; e.g.
        // from 1.0 toward 0.3 the first step gives 0.965.
        currentSunIntensity = Mathf.Lerp(currentSunIntensity, sunInitialIntensity * intensity, 0.05f);
        sunLight.intensity = currentSunIntensity;
    }

    /// <summary>
    /// On entering a new phase, takes the colors now shown as starting points, sets that phase's
    /// targets, restarts the transition timer and begins the sky texture fade.
    /// </summary>
    private void UpdateColors(float dt)
    {
        if (currentTimeOfDay >= END_OF_DUSK && currentTimeOfDay < END_OF_NIGHT && lastSetTimeOfDay != 3) // NIGHT
        {
            lastSetTimeOfDay = 3;
            targetAmbientColor = DayNightHelper.Instance.nightAmbientColor;
            currentAmbientColor = RenderSettings.ambientLight;
            targetFogColor = DayNightHelper.Instance.nightFogColor;
            currentFogColor = RenderSettings.fogColor;
            targetLightColor = DayNightHelper.Instance.nightLightColor;
            currentLightColor = sunLight.color;

            targetSkyTopColor = DayNightHelper.Instance.nightTopColor;
            targetSkyMidColor = DayNightHelper.Instance.nightMidColor;
            targetSkyBottomColor = DayNightHelper.Instance.nightBottomColor;
            GetCurrentSkyColors();

            colorLerpTimer = 0f;

            CrossFadeSkyTexture(DayNightHelper.Instance.nightTexture);
        }
        else if ((currentTimeOfDay >= END_OF_NIGHT || currentTimeOfDay < END_OF_DAWN) && lastSetTimeOfDay != 0) // DAWN
        {
            lastSetTimeOfDay = 0;
            targetAmbientColor = DayNightHelper.Instance.dawnAmbientColor;
            currentAmbientColor = RenderSettings.ambientLight;
            targetFogColor = DayNightHelper.Instance.dawnFogColor;
            currentFogColor = RenderSettings.fogColor;
            targetLightColor = DayNightHelper.Instance.dawnLightColor;
            currentLightColor = sunLight.color;

            targetSkyTopColor = DayNightHelper.Instance.dawnTopColor;
            targetSkyMidColor = DayNightHelper.Instance.dawnMidColor;
            targetSkyBottomColor = DayNightHelper.Instance.dawnBottomColor;
            GetCurrentSkyColors();

            colorLerpTimer = 0f;

            CrossFadeSkyTexture(DayNightHelper.Instance.dawnTexture);
        }
        else if (currentTimeOfDay >= END_OF_DAWN && currentTimeOfDay < END_OF_DAY && lastSetTimeOfDay != 1) // DAY
        {
            lastSetTimeOfDay = 1;
            targetAmbientColor = DayNightHelper.Instance.dayAmbientColor;
            currentAmbientColor = RenderSettings.ambientLight;
            targetFogColor = DayNightHelper.Instance.dayFogColor;
            currentFogColor = RenderSettings.fogColor;
            targetLightColor = DayNightHelper.Instance.dayLightColor;
            currentLightColor = sunLight.color;

            targetSkyTopColor = DayNightHelper.Instance.dayTopColor;
            targetSkyMidColor = DayNightHelper.Instance.dayMidColor;
            targetSkyBottomColor = DayNightHelper.Instance.dayBottomColor;
            GetCurrentSkyColors();

            colorLerpTimer = 0f;

            CrossFadeSkyTexture(DayNightHelper.Instance.dayTexture);
        }
        else if (currentTimeOfDay >= END_OF_DAY && currentTimeOfDay < END_OF_DUSK && lastSetTimeOfDay != 2) // DUSK
        {
            lastSetTimeOfDay = 2;
            targetAmbientColor = DayNightHelper.Instance.duskAmbientColor;
            currentAmbientColor = RenderSettings.ambientLight;
            targetFogColor = DayNightHelper.Instance.duskFogColor;
            currentFogColor = RenderSettings.fogColor;
            targetLightColor = DayNightHelper.Instance.duskLightColor;
            currentLightColor = sunLight.color;

            targetSkyTopColor = DayNightHelper.Instance.duskTopColor;
            targetSkyMidColor = DayNightHelper.Instance.duskMidColor;
            targetSkyBottomColor = DayNightHelper.Instance.duskBottomColor;
            GetCurrentSkyColors();

            colorLerpTimer = 0f;

            CrossFadeSkyTexture(DayNightHelper.Instance.duskTexture);
        }

        // Each frame lerps from the already-blended color with a growing fraction, so colors move
        // fastest early and land exactly on the target once the fraction reaches 1.
        if (colorLerpTimer < COLOR_LERP_TIME)
        {
            colorLerpTimer += dt;

            currentAmbientColor = Color.Lerp(currentAmbientColor, targetAmbientColor, colorLerpTimer / COLOR_LERP_TIME);
            RenderSettings.ambientLight = currentAmbientColor;

            currentFogColor = Color.Lerp(currentFogColor, targetFogColor, colorLerpTimer / COLOR_LERP_TIME);
            RenderSettings.fogColor = currentFogColor;

            currentLightColor = Color.Lerp(currentLightColor, targetLightColor, colorLerpTimer / COLOR_LERP_TIME);
            sunLight.color = currentLightColor;

            currentSkyTopColor = Color.Lerp(currentSkyTopColor, targetSkyTopColor, colorLerpTimer / COLOR_LERP_TIME);
            currentSkyMidColor = Color.Lerp(currentSkyMidColor, targetSkyMidColor, colorLerpTimer / COLOR_LERP_TIME);
            currentSkyBottomColor = Color.Lerp(currentSkyBottomColor, targetSkyBottomColor, colorLerpTimer / COLOR_LERP_TIME);
            DayNightHelper.Instance.SetSkyColors(currentSkyTopColor, currentSkyMidColor, currentSkyBottomColor);
        }
    }

    private void GetCurrentSkyColors()
    {
        // Seeds the sky blend with the colors currently shown.
        DayNightHelper.Instance.GetSkyColors(out currentSkyTopColor, out currentSkyMidColor, out currentSkyBottomColor);
    }

    #endregion

    #region SAVE / LOAD

    /// <summary>
    /// Reads in the same order Save writes: clock, day seconds, night seconds.
    /// </summary>
    public void Load(ES2Reader reader)
    {
        currentTimeOfDay = reader.Read<float>();
        secondsInADay = reader.Read<float>();
        secondsInANight = reader.Read<float>();
    }

    public void Save(ES2Writer writer)
    {
        writer.Write<float>(currentTimeOfDay);
        writer.Write<float>(secondsInADay);
        writer.Write<float>(secondsInANight);
    }

    public void LoadPrefs()
    {
        // The stored preference overrides the current value only if one was saved.
        string pref_key = Utils.GetPrefTag("pref_shadows_on");
        if (ES2.Exists(pref_key))
        {
            IsShadowsOn = ES2.Load<bool>(pref_key);
        }
    }

    public void SavePrefs()
    {
        string pref_key = Utils.GetPrefTag("pref_shadows_on");
        ES2.Save<bool>(IsShadowsOn, pref_key);
    }

    #endregion
}
