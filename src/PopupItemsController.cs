/*
 * Shows the player's collected items in a fixed set of slots taken from the children of the Items
 * object, with a details panel for the selected slot and a panel of hero stats. Collect and
 * consume events reach HandleItemStateChanged, which maps each item ID to a slot through
 * itemSlotDictionary and redraws from the item's current count. Initialize builds the slots once
 * and on later calls only clears the lookup and resets every slot, so contents do not survive a
 * re-initialize. Use and Drop hand the selected item back to the main player's item manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text;
using Object = UnityEngine.Object;

public class PopupItemsController : PopupControllerBase {
    /// <summary>
    /// Holds one slot's UI; a slot is free while Item is null, and the outer lookup dictionary
    /// decides which item occupies it.
    /// </summary>
    private class ItemSlot {
        public GameObject slotGO;
        public CollectibleItem Item;

        public Text itemNameText;
        public Image itemSprite;
        public Text itemNumText;
        public Image imageBg;
        public Button button;
        public Sprite sprite;

        public Action<ItemSlot> onTapped;

        public bool IsAvailable {
            get { return Item == null; }
        }

        public void Initialize(GameObject go) {
            this.slotGO = go;
            this.itemNameText = (Utils.FindGameObject(go, "Text")).GetComponent<Text>();
            this.itemNumText = (Utils.FindGameObject(go, "NumValue")).GetComponent<Text>();
            this.itemSprite = (Utils.FindGameObject(go, "Icon")).GetComponent<Image>();
            this.imageBg = go.GetComponent<Image>();
            this.button = go.GetComponent<Button>();
            this.button.onClick.RemoveAllListeners();
            // Removing listeners first keeps a repeated Initialize from stacking click handlers;
            // onTapped must be assigned before the first click.
            this.button.onClick.AddListener(() => { onTapped(this); });
        }

        public void Setup(CollectibleItem item) {
            // When the same item ID is set again only the count text changes; name and sprite are
            // looked up only for an item new to the slot. Example: going from 2 to 3 with MaxStack
            // 5 rewrites the text to 3/5 and keeps the cached sprite.
            bool existing = Item != null && item != null && Item.ItemId == item.ItemId;
            this.Item = item;
            this.itemSprite.gameObject.SetActive(Item != null);
            if (Item != null) {
                if (!existing) {
                    this.itemNameText.text = LocalizationManager.Instance.GetString(Item.Vo.Name);
                    sprite = Context.Me.AssetManager.GetSprite(Item.Vo.Sprite);
                    this.itemSprite.sprite = sprite;
                }
                this.itemNumText.text = Item.Num + "/" + Item.Vo.MaxStack;
            }
        }

        public void SelectButton(bool select) {
            Color color = select ? selectedButtonColor : Color.black;
            color.a = 1;
            this.imageBg.color = color;
        }

        /// <summary>
        /// Clears the display but keeps the cached sprite field, which RefreshInfoSection reads
        /// only when an item is present.
        /// </summary>
        public void Reset() {
            this.Item = null;
            this.itemNameText.text = string.Empty;
            this.itemNumText.text = string.Empty;
            this.itemSprite.gameObject.SetActive(false);
        }

    }

    public static Color selectedButtonColor;

    List<ItemSlot> itemSlots = null;
    /// <summary>
    /// An entry exists only while that item's count is above zero; HandleItemStateChanged removes
    /// it when the count reaches 0.
    /// </summary>
    Dictionary<string, ItemSlot> itemSlotDictionary = null; // item ID slot lookup
    ItemSlot currentSelectedSlot;

    private GameObject itemDetailsContainerGO;
    private GameObject heroDetailsContainerGO;
    /// <summary>
    /// Lets RefreshHero fill the icon and name once, while stats are rewritten on every call.
    /// </summary>
    bool hasSetHeroDetails = false;

    public override void Initialize() {
        base.Initialize();

        hasSetHeroDetails = false;
        
        AddButtonHandler("Exit", OnCloseClicked);
        AddButtonHandler("UseItemButton", OnUseItemClicked);
        AddButtonHandler("DropItemButton", OnDropItemClicked);

        itemDetailsContainerGO = RegisterGameObject("ItemDetailsContainer");
        RegisterImage("SelectedItemIcon", itemDetailsContainerGO);
        RegisterTextBox("SelectedItemText", itemDetailsContainerGO);
        RegisterTextBox("SelectedItemDescription", itemDetailsContainerGO);
        RegisterTextBox("SelectedItemNumValue", itemDetailsContainerGO);

        heroDetailsContainerGO = RegisterGameObject("HeroDetailsContainer");
        RegisterImage("HeroIcon", heroDetailsContainerGO);
        RegisterTextBox("HeroName", heroDetailsContainerGO);
        RegisterTextBox("HeroAttack", heroDetailsContainerGO);
        RegisterTextBox("HeroDefense", heroDetailsContainerGO);
        RegisterTextBox("HeroHealth", heroDetailsContainerGO);

        RefreshHero();

        // Parsed before the slots are built because SelectSlot below colors the selected
        // background with it; SelectButton then forces alpha to 1.
        ColorUtility.TryParseHtmlString("#7D984FFF", out selectedButtonColor);

        // Slot objects are kept across calls and may still show the selected color, so the old
        // selection is cleared first.
        if (currentSelectedSlot != null) {
            currentSelectedSlot.SelectButton(false);
        }
        currentSelectedSlot = null;
        if (itemSlots == null) {
            itemSlots = new List<ItemSlot>(6);
            itemSlotDictionary = new Dictionary<string, ItemSlot>(6);
            GameObject itemContainer = RegisterGameObject("Items");

            int count = itemContainer.transform.childCount;
            for (int i = 0; i < count; i++) {
                Transform child = itemContainer.transform.GetChild(i);

                GameObject itemSlotGO = child.gameObject;
                ItemSlot itemSlot = new ItemSlot();
                itemSlot.onTapped = OnSlotTapped;
                itemSlots.Add(itemSlot);
                itemSlot.Initialize(itemSlotGO);
                itemSlot.Reset();
            }
            // The first slot is selected even when empty, so the details panel starts hidden; this
            // needs Items to have at least one child.
            SelectSlot(itemSlots[0]);
        } else {
            itemSlotDictionary.Clear();
            // Existing slots are reused: the lookup is emptied and every slot reset, leaving all
            // of them free.
            for (int i = 0; i < itemSlots.Count; i++) {
                ItemSlot slot = itemSlots[i];
                slot.Reset();
            }
            SelectSlot(itemSlots[0]);
        }
    }

    /// <summary>
    /// Returns early without a main player. Name and icon come from the entity VO for the player
    /// ID; attack, defense and health come from live components only when the player entity is
    /// valid. Example: base 10 with buff 2.5 and attack power 12.5 shows 12.5 [10.0 + 2.5].
    /// </summary>
    private void RefreshHero() {
        if (Context.Me.PlayerContextManager.GetMainPlayer() == null) {
            return;
        }
        string playerId = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.PlayerId;
        if (!string.IsNullOrEmpty(playerId)) {
            if (!hasSetHeroDetails) {
                EntityVO entityVO = BaseVO.GetVO<EntityVO>(playerId);
                this.SetImageSprite("HeroIcon", Context.Me.AssetManager.GetSprite(entityVO.Sprite));
                this.SetText("HeroName", LocalizationManager.Instance.GetString(entityVO.NameId));
                hasSetHeroDetails = true;
            }

            if (EntityUtils.IsValid(Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player)) {
                Entity player = Context.Me.PlayerContextManager.GetMainPlayer().PlayerManager.Player;
                WeaponComponent weapon = player.Get<WeaponComponent>(ComponentType.WeaponComponent);
                this.SetText("HeroAttack", string.Format("{0:F1} [{1:F1} + {2:F1}]", weapon.AttackPower, weapon.BaseAttackPower, weapon.AttackPowerBuff));

                HealthComponent health = player.Get<HealthComponent>(ComponentType.HealthComponent);
                this.SetText("HeroDefense", string.Format("{0}", health.DefenseBuff));
                this.SetText("HeroHealth", string.Format("{0}/{1}", health.CurHealth, health.MaxHealth));
            }
        }
    }

    private void OnDropItemClicked() {
        if (currentSelectedSlot == null) {
            return;
        }

        // Drop and Use both pass the selected item's VO to ConsumeDiscardItem and differ only in
        // the flag: false here, true for Use.
        ItemVO vo = currentSelectedSlot.Item.Vo;
        Context.Me.PlayerContextManager.GetMainPlayer().ItemCollectibleManager.ConsumeDiscardItem(vo, false);
    }

    private void OnUseItemClicked() {
        if (currentSelectedSlot == null) {
            return;
        }

        ItemVO vo = currentSelectedSlot.Item.Vo;
        Context.Me.PlayerContextManager.GetMainPlayer().ItemCollectibleManager.ConsumeDiscardItem(vo, true);
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.GameOver);
        ObserveEvent(EventId.UICollectibleItemClicked);
        ObserveEvent(EventId.CollectibleItemCollected);
        ObserveEvent(EventId.CollectibleItemConsumedDiscarded);
    } // registerevents

    private void OnSlotTapped(ItemSlot tappedSlot) {
        this.SelectSlot(tappedSlot);
    }

    /// <summary>
    /// Walks every slot so only the chosen one shows the selected color, then redraws the details
    /// for it.
    /// </summary>
    private void SelectSlot(ItemSlot slot) {
        for (int i = 0; i < itemSlots.Count; i++) {
            ItemSlot s = itemSlots[i];
            if (s == slot) {
                currentSelectedSlot = slot;
                slot.SelectButton(true);
            } else {
                s.SelectButton(false);
            }
        }
        RefreshInfoSection();
    }

    private void RefreshInfoSection() {
        bool hasItem = (currentSelectedSlot != null && currentSelectedSlot.Item != null);
        itemDetailsContainerGO.SetActive(hasItem);
        if (currentSelectedSlot != null) {
            ItemSlot slot = currentSelectedSlot;
            if (hasItem) {
                this.SetText("SelectedItemText", LocalizationManager.Instance.GetString(slot.Item.Vo.Name));
                // Consumables show their single BuffValue; other items show BuffValue times the
                // count. Example: BuffValue 2 with 3 held fills the description with 6.
                this.SetText("SelectedItemDescription", string.Format(LocalizationManager.Instance.GetString(slot.Item.Vo.Description), slot.Item.Vo.IsConsumable ? slot.Item.Vo.BuffValue : slot.Item.Vo.BuffValue * slot.Item.Num));
                this.SetText("SelectedItemNumValue", slot.Item.Num + "/" + slot.Item.Vo.MaxStack);
                this.SetImageSprite("SelectedItemIcon", slot.sprite);
                ShowButton("UseItemButton", slot.Item.Vo.IsConsumable);
            }
        }
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        base.OnEvent(eventId, args);
        switch (eventId) {
            case EventId.CollectibleItemCollected:
            case EventId.CollectibleItemConsumedDiscarded: {
                    // The cookie is cast to CollectibleItem; a null item is ignored by the
                    // handler.
                    CollectibleItem item = (CollectibleItem)args.Cookie;
                    HandleItemStateChanged(item);
                }
                break;
        }
        switch (eventId) {
            case EventId.UICollectibleItemClicked:
                this.Show(true);
                break;

            case EventId.GameOver:
                this.Show(false);
                break;
        }

    }// OnEvent

    private void HandleItemStateChanged(CollectibleItem item) {
        if (item == null) {
            return;
        }
        ItemSlot itemSlot = null;
        // A new item ID takes the first free slot in list order; if every slot is in use no entry
        // is added and the change is ignored.
        if (!itemSlotDictionary.ContainsKey(item.ItemId)) {
            for (int i = 0; i < itemSlots.Count; i++) {
                ItemSlot slot = itemSlots[i];
                if (slot.IsAvailable) {
                    itemSlot = slot;
                    break;
                }
            }
            if (itemSlot != null) {
                itemSlotDictionary.Add(item.ItemId, itemSlot);
            }
        } else {
            itemSlot = itemSlotDictionary[item.ItemId];
        }
        if (itemSlot != null) {
            // A count of 0 frees the slot and its lookup entry, so the next new item can take it.
            if (item.Num == 0) {
                itemSlot.Reset();
                itemSlotDictionary.Remove(item.ItemId);
            } else {
                itemSlot.Setup(item);
            }
            // Details are redrawn only for the selected slot, while hero stats refresh on every
            // change that found a slot.
            if (itemSlot == currentSelectedSlot) {
                RefreshInfoSection();
            }

            RefreshHero();
        }
    }

    public override void Show(bool show) {
        base.Show(show);

        // Closing sends UICollectibleItemsPopupCloseClicked; opening refreshes hero stats so they
        // match the current entity.
        if (!show) {
            Context.Me.EventManager.SendEvent(EventId.UICollectibleItemsPopupCloseClicked);
        } else {
            this.RefreshHero();
        }
    }

    private void OnCloseClicked() {
        Show(false);
    }

}// PopupItemsController
