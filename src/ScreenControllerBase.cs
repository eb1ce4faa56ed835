/*
 * Base for UI screens. SetView binds the view and its root and reads initial visibility from the
 * view's active flag, and Show then switches the flag and the view together. Subclasses register
 * named buttons, texts, images and objects found under the view into dictionaries, and the setters
 * look them up by that name, so a name must be registered before it is set or the lookup throws.
 * Every button added here plays a click sound before running its own handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A screen of the UI on its view: it finds the view's buttons, texts, images and objects by
/// name, shows and hides itself, and is updated every frame while it is shown.
/// </summary>
public abstract class ScreenControllerBase : ManagerBase
{
	/// <summary>
	/// Each dictionary is keyed by the name given at registration, and registering the same name
	/// again replaces the entry.
	/// </summary>
	public Dictionary<string, Button> buttonDictionary = new Dictionary<string, Button>();
	public Dictionary<string, Text> textBoxDictionary = new Dictionary<string, Text>();
	public Dictionary<string, Image> imageDictionary = new Dictionary<string, Image>();
	public Dictionary<string, GameObject> gameObjectDictionary = new Dictionary<string, GameObject>();

	/// <summary>
	/// This screen's view.
	/// </summary>
	public GameObject ScreenGO { get; private set; }

	/// <summary>
	/// The canvas all views stand on.
	/// </summary>
	public GameObject ScreenRootGO { get; private set; }

	public bool IsVisible { get; private set; }

	public void SetView(GameObject screenGO, GameObject screenRootGO)
	{
		ScreenGO = screenGO;
		ScreenRootGO = screenRootGO;
		// Visibility starts from the view's own active flag, not from whether it is active in the
		// hierarchy.
		IsVisible = screenGO.activeSelf;
	}

	public virtual void Show(bool show)
	{
		IsVisible = show;
		// ScreenGO is dereferenced here, so SetView must run before the first Show.
		ScreenGO.SetActive(show);
	}

	/// <summary>
	/// Runs every frame, shown or not.
	/// </summary>
	public virtual void DoAlwaysOnUpdate(float dt)
	{
	}

	private GameObject Find(string name, GameObject parent = null)
	{
		// The search starts at the view unless a parent narrows it.
		GameObject parentGO = parent ?? ScreenGO;
		// The root itself is matched by name before its descendants are searched.
		return parentGO.name == name ? parentGO : Utils.FindGameObject(parentGO, name);
	}

	/// <summary>
	/// Initialize may run again, so the button's old handlers are dropped first.
	/// </summary>
	public Button AddButtonHandler(string buttonName, UnityAction onClick)
	{
		Button button = Find(buttonName).GetComponent<Button>();
		button.onClick.RemoveAllListeners();
		// UnityEvent listeners run in the order added, so the click sound plays before the
		// screen's own handler.
		button.onClick.AddListener(() => Context.Me.EventManager.SendEvent(EventId.PlaySFX, null, "UIButtonClick"));
		button.onClick.AddListener(onClick);
		buttonDictionary[buttonName] = button;
		return button;
	}

	public GameObject GetButtonGO(string buttonName)
	{
		Button button;
		// An unregistered name returns null here, whereas the other lookups throw.
		return buttonDictionary.TryGetValue(buttonName, out button) ? button.gameObject : null;
	}

	public void ShowButton(string buttonName, bool show)
	{
		buttonDictionary[buttonName].gameObject.SetActive(show);
	}

	public void SetButtonEnabled(string buttonName, bool enabled)
	{
		buttonDictionary[buttonName].interactable = enabled;
	}

	public void SetButtonText(string buttonName, string text)
	{
		SetButtonText(buttonName, text, true);
	}

	/// <summary>
	/// With localize, the text is a string key.
	/// </summary>
	public void SetButtonText(string buttonName, string text, bool localize)
	{
		// The dictionary lookup throws for a button name that was never added.
		SetButtonText(buttonDictionary[buttonName], localize ? LocalizationManager.Instance.GetString(text) : text);
	}

	public void SetButtonText(Button button, string text)
	{
		// Takes the first Text on the button or its children; a button with no label is left
		// unchanged.
		Text label = button.GetComponentInChildren<Text>();
		if (label != null)
		{
			label.text = text;
		}
	}

	public Text RegisterTextBox(string name)
	{
		return RegisterTextBox(name, null);
	}

	public Text RegisterTextBox(string name, GameObject parent)
	{
		Text text = Find(name, parent).GetComponent<Text>();
		textBoxDictionary[name] = text;
		return text;
	}

	public Text SetText(string textBoxName, string text)
	{
		Text textBox = textBoxDictionary[textBoxName];
		textBox.text = text;
		return textBox;
	}

	public void ShowTextbox(string textBoxName, bool show)
	{
		textBoxDictionary[textBoxName].gameObject.SetActive(show);
	}

	public Image RegisterImage(string name)
	{
		return RegisterImage(name, null);
	}

	public Image RegisterImage(string name, GameObject parent)
	{
		Image image = Find(name, parent).GetComponent<Image>();
		imageDictionary[name] = image;
		return image;
	}

	public void SetImageFillAmount(string imageName, float amount)
	{
		imageDictionary[imageName].fillAmount = amount;
	}

	public void SetImageColor(string imageName, Color color)
	{
		imageDictionary[imageName].color = color;
	}

	public void SetImageSprite(string imageName, Sprite sprite)
	{
		imageDictionary[imageName].sprite = sprite;
	}

	public GameObject RegisterGameObject(string name)
	{
		GameObject go = Find(name);
		gameObjectDictionary[name] = go;
		return go;
	}

	public void ShowGameObject(string name, bool show)
	{
		gameObjectDictionary[name].SetActive(show);
	}

	public void ToggleGameObject(string name)
	{
		GameObject go = gameObjectDictionary[name];
		// Flips the object's own active flag, whatever state its parents are in.
		go.SetActive(!go.activeSelf);
	}

	public void TriggerAnimation(string trigger, Text target)
	{
		// The Animator is looked for on the text's own object; without one the trigger is ignored.
		Animator animator = target.GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetTrigger(trigger);
		}
	}

	public void ResetTrigger(string trigger, Text target)
	{
		Animator animator = target.GetComponent<Animator>();
		if (animator != null)
		{
			animator.ResetTrigger(trigger);
		}
	}
}
