/*
 * Lets the player pick the interface language: each button handler passes one SystemLanguage value
 * to LocalizationManager, and the Gibberish button calls SetGibberish instead. Initialize loads
 * the saved language before wiring buttons, so the stored choice applies as soon as the popup sets
 * up. The popup opens on UIMainMenuLanguageClicked, and closing sends UIMainMenuPopupClosed before
 * hiding.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class PopupLanguageController : PopupControllerBase
{
    public override void Initialize()
    {
        // Runs first so the stored language is set before the buttons are wired; this Initialize
        // does not call base.Initialize.
        LoadPrefs();

        AddButtonHandler("English", OnEnglish);
        // Gibberish is the only button that does not map to a SystemLanguage value.
        AddButtonHandler("Gibberish", OnGibberish);
        AddButtonHandler("Russian", OnRussian);
        AddButtonHandler("Portuguese", OnPortuguese);
        AddButtonHandler("Spanish", OnSpanish);
        AddButtonHandler("Turkish", OnTurkish);
        AddButtonHandler("Indonesian", OnIndonesian);
        AddButtonHandler("Polish", OnPolish);
        AddButtonHandler("Thai", OnThai);
        AddButtonHandler("French", OnFrench);
        AddButtonHandler("German", OnGerman);
        AddButtonHandler("Arabic", OnArabic);
        AddButtonHandler("Italian", OnItalian);
        AddButtonHandler("Vietnamese", OnVietnamese);
        AddButtonHandler("ChineseSimplified", OnChineseSimplified);
        AddButtonHandler("ChineseTraditional", OnChineseTraditional);
        AddButtonHandler("Korean", OnKorean);
        AddButtonHandler("Exit", ClosePopup);



    }

    /// <summary>
    /// Each handler like this makes one SetLanguage call and leaves the popup open, so several
    /// languages can be tried before Exit.
    /// </summary>
    private void OnTurkish()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Turkish);
    }

    private void OnIndonesian()
    {
		LocalizationManager.Instance.SetLanguage(SystemLanguage.Indonesian);
    }

    private void OnPolish()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Polish);
    }

    private void OnArabic()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Arabic);
    }

    private void OnItalian()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Italian);
    }

    private void OnVietnamese()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Vietnamese);
    }

    private void OnChineseSimplified()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.ChineseSimplified);
    }

    private void OnChineseTraditional()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.ChineseTraditional);
    }

    private void OnKorean()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Korean);
    }

    private void OnGerman()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.German);
    }

    private void OnFrench()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.French);
    }

    private void OnThai()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Thai);
    }

    private void OnSpanish()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Spanish);
    }

    private void OnPortuguese()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Portuguese);
    }

    private void OnRussian()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.Russian);
    }

    private void OnEnglish()
    {
        LocalizationManager.Instance.SetLanguage(SystemLanguage.English);
    }

    private void OnGibberish()
    {
        LocalizationManager.Instance.SetGibberish(true);
    }

    public void LoadPrefs()
    {
        // The tag comes from Utils.GetPrefTag applied to LANGUAGE_PREF. Only when ES2.Exists is
        // true for it is the loaded int cast straight to SystemLanguage, so it must be the enum's
        // numeric value; otherwise the current language is left unchanged.
        string tag = Utils.GetPrefTag(LocalizationManager.LANGUAGE_PREF);
        if (ES2.Exists(tag))
        {
            LocalizationManager.Instance.SetLanguage((SystemLanguage)ES2.Load<int>(tag));
        }
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.UIMainMenuLanguageClicked);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            // GameStarted closes the popup through the same path as Exit, sending the same closed
            // event.
            case EventId.GameStarted:
                ClosePopup();
                break;

            case EventId.UIMainMenuLanguageClicked:
                Show(true);
                break;
        }

    }// OnEvent

    private void ClosePopup()
    {
        Context.Me.EventManager.SendEvent(EventId.UIMainMenuPopupClosed);
        Show(false);
    }

    public override void Show(bool show)
    {
        if (show)
        {
        }
        base.Show(show);
    }

}// PopupLanguageController
