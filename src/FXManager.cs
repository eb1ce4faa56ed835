/// <summary>
/// Keeps the music and sound-effect on/off settings, restores them from saved preferences at
/// initialization, and writes them back after each toggle. A toggle event flips one flag, applies
/// it to the music player or the looping ambient controller, and then saves both flags. Once all
/// managers are initialized, both settings are applied. Animation sound events play only for
/// entities that are on screen. Plain sound requests also play when no entity is given.
/// </summary>
public class FXManager : ManagerBase, IPrefsSaveable
{
    public FXManager()
    {
    }


    public bool IsMusicOn { get; private set; }
    public bool IsSFXOn { get; private set; }


    public override void Initialize()
    {
        // These defaults stand whenever a saved key is missing, because LoadPrefs overwrites a
        // flag only if its key exists.
        IsMusicOn = true;
        IsSFXOn = true;

        LoadPrefs();
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.AnimationEventSFXReceived);
        ObserveEvent(EventId.AnimationEventVFXReceived);
        ObserveEvent(EventId.PlaySFX);
        ObserveEvent(EventId.ToggleMusicOnOff);
        ObserveEvent(EventId.ToggleSFXOnOff);
        ObserveEvent(EventId.AllManagersInitialized);
    }

    public override void OnEvent(EventId eventid, GameEvent args)
    {
        Entity entity = args?.Entity;

        // Settings events are handled here and return early; every other event falls through to
        // the playback switch below.
        switch (eventid)
        {
            case EventId.ToggleMusicOnOff:
                IsMusicOn = !IsMusicOn;
                SFXEngine.Instance.PlayMusic(IsMusicOn);
                SavePrefs();
                return;

            case EventId.ToggleSFXOnOff:
                IsSFXOn = !IsSFXOn;
                // The looping controller follows the sound-effect flag, so turning effects off
                // deactivates it.
                ResetEverloopController();
                SavePrefs();
                return;

            case EventId.ToggleShadowsOnOff:
            case EventId.UIIntroStarted:
                break;

            case EventId.AllManagersInitialized:
                ResetEverloopController();
                // Applying music only after every manager is initialized means the flag loaded in
                // Initialize is the one played.
                SFXEngine.Instance.PlayMusic(IsMusicOn);
                return;
        }

        switch (eventid)
        {
            case EventId.PlaySFX:
                // With no entity, the sound plays through a null audio source instead of being
                // skipped.
                if (entity == null || EntityUtils.IsEntityOnScreen(entity))
                {
                    SFXEngine.Instance.PlaySFX(entity == null ? null : entity.AudioSource, args.StringValue);
                }
                break;

            case EventId.AnimationEventSFXReceived:
                if (EntityUtils.IsEntityOnScreen(entity))
                {
                    string sfxId = args.StringValue;
                    PlaySFX(sfxId, entity);
                }
                break;

            case EventId.AnimationEventVFXReceived:
                AnimationVFXReceivedEvent animationVFXReceivedEvent = args as AnimationVFXReceivedEvent;
                PlayVFX(animationVFXReceivedEvent.VFXId, animationVFXReceivedEvent.LocatorId, entity);
                break;
        }
    }

    private void ResetEverloopController()
    {
        if (SceneObjectContainer.Instance.EverLoopController != null)
        {
            SceneObjectContainer.Instance.EverLoopController.SetActive(IsSFXOn);
        }
    }

    private void PlaySFX(string sfxId, Entity entity)
    {
        SFXEngine.Instance.PlaySFX(entity.AudioSource, sfxId);
    }

    private void PlayVFX(string vfxId, string locatorId, Entity entity)
    {
    }

    #region IPrefsSaveable

    public void LoadPrefs()
    {
        string tag = Utils.GetPrefTag("pref_music_on");
        // Checking first keeps the default when no preference was saved yet.
        if (ES2.Exists(tag))
        {
            IsMusicOn = ES2.Load<bool>(tag);
        }

        tag = Utils.GetPrefTag("pref_sfx_on");
        if (ES2.Exists(tag))
        {
            IsSFXOn = ES2.Load<bool>(tag);
        }
    }

    public void SavePrefs()
    {
        // Both flags are written on every save, whichever one changed.
        ES2.Save(IsMusicOn, Utils.GetPrefTag("pref_music_on"));
        ES2.Save(IsSFXOn, Utils.GetPrefTag("pref_sfx_on"));
    }

    #endregion
}
