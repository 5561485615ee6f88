/*
 * Describes the items a shop entry grants. GameItemList maps each GameItem to its per-purchase
 * quantity and to flags for whether dependencies and the quantity promo apply. Give and
 * VirtuallyGive repeat those grants for a purchase count, writing to the user save or to a
 * VirtualShopSave. The list also relays any owned-count change of its items through
 * SomethingHasChanged, and it subscribes to the items only while that event has handlers.
 */
using System;
using System.Linq;

namespace Valbezo
{
    public class GameItemInfoWithinShopEntry
    {
        public GameItemInfoWithinShopEntry(bool ignoreGameplayDependencies, int count, bool takePromoIntoAccount)
		{
            IgnoreGameplayDependencies = ignoreGameplayDependencies;
            TakePromoIntoAccount = takePromoIntoAccount;
			Quantity = count;
        }

        /// <summary>
        /// Copy constructor; the GameItem indexer uses it so callers get a separate object.
        /// </summary>
        public GameItemInfoWithinShopEntry(GameItemInfoWithinShopEntry copy)
        {
            IgnoreGameplayDependencies = copy.IgnoreGameplayDependencies;
            TakePromoIntoAccount = copy.TakePromoIntoAccount;
            Quantity = copy.Quantity;
        }

		public int Quantity{get;private set;}

        public bool IgnoreGameplayDependencies
        {
            get;
            private set;
        }

        public bool TakePromoIntoAccount
        {
            get;
            private set;
        }
    }
    
    public class GameItemList : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<GameItem>
    {
        private System.Collections.Generic.Dictionary<GameItem, GameItemInfoWithinShopEntry> _gameItems;

        Action _somethingHasChanged;
        /// <summary>
        /// Item subscriptions are attached when the first handler is added and detached when the
        /// last one is removed. While nobody listens, the items hold no reference back to this
        /// list.
        /// </summary>
        public event Action SomethingHasChanged
        {
            add
            {
                if (_somethingHasChanged == null)
                foreach (var entry in _gameItems)
                {
                    entry.Key.OwnedCountHasChanged += OnOwnedCountHasChanged;
                }
                _somethingHasChanged += value;
            }
            remove
            {
                _somethingHasChanged -= value;
                if (_somethingHasChanged == null)
                foreach (var entry in _gameItems)
                {
                    entry.Key.OwnedCountHasChanged -= OnOwnedCountHasChanged;
                }
            }
        }

        public GameItemList()
        {
            _gameItems = new System.Collections.Generic.Dictionary<GameItem, GameItemInfoWithinShopEntry>();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The old and new values are dropped; listeners learn only that some item changed.
        /// </summary>
        private void OnOwnedCountHasChanged(GameItem item, int oldValue, int newValue)
        {
            if (_somethingHasChanged != null)
            {
                _somethingHasChanged();
            }
        }

        public System.Collections.Generic.IEnumerator<GameItem> GetEnumerator()
        {
            foreach (var pair in _gameItems)
            {
                yield return pair.Key;
            }
        }

        // returns true if succeded
        public bool Give(int count, QuantityPromo promo)
        {
            // In each of count rounds, every item whose dependencies hold gets its quantity,
            // passed through the promo when flagged and active. Count 2 and quantity 5 with no
            // active promo give that item 10. Items with unmet dependencies are skipped and do not
            // affect success.
            bool success = true;
            for (int i = 0; i < count; ++i)
            {
                foreach (var entry in _gameItems)
                {
                    var depsOk = entry.Key.DependenciesAreSatisfied(entry.Value.IgnoreGameplayDependencies);
                    if (depsOk)
                    {
                        int qty = entry.Value.Quantity;
                        if (entry.Value.TakePromoIntoAccount && promo != null && promo.Activated)
                            qty = promo.ApplyPromo(qty);
                        success &= entry.Key.Give(qty);

                    }
                }
            }

            // The user save is written only when every grant reported success; GameItem.Give as
            // shown always returns true.
            if (success)
            {
                //save the ShopSave
                UserSettingsSystem.Instance.Save();
            }

            return success;
        }

        /// <summary>
        /// Mirrors Give against a VirtualShopSave, with no success result and no write to the user
        /// save.
        /// </summary>
        public void VirtuallyGive(VirtualShopSave save, int count, QuantityPromo promo)
        {
            for (int i = 0; i < count; ++ i)
            {
                foreach (var entry in _gameItems)
                {
                    var depsOk = entry.Key.DependenciesAreSatisfied(entry.Value.IgnoreGameplayDependencies);
                    if (depsOk)
                    {
                        int qty = entry.Value.Quantity;
                        if (entry.Value.TakePromoIntoAccount && promo != null && promo.Activated)
                        qty = promo.ApplyPromo(qty);
                        entry.Key.VirtuallyGive(qty, save);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at the first item whose dependencies are unmet in the virtual save; an
        /// empty list counts as satisfied.
        /// </summary>
        public bool DependenciesAreVirtuallySatisfied(VirtualShopSave vss)
        {
            foreach (var entry in _gameItems)
            {
                var deps = entry.Key.DependenciesAreVirtuallySatisfied(vss, entry.Value.IgnoreGameplayDependencies);
                if (!deps)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a new array of the values on every access and indexes it; an index out of range
        /// throws.
        /// </summary>
        [Obsolete("Can't be used anymore, use GetGameItem(name : string) instead")]
        public GameItemInfoWithinShopEntry this[int i]
        {
            get
            {
                return _gameItems.Values.ToArray()[i];
            }
        }

        public void AddGameItem(GameItem item)
        {
            AddGameItem(item, false);
        }

        public void AddGameItem(GameItem item, bool ignoreDependencies)
		{
			AddGameItem(item, ignoreDependencies, 1);
		}
		
		public void AddGameItem(GameItem item, bool ignoreDependencies, int count)
        {
            AddGameItem(item, ignoreDependencies, count, true);
        }
		/// <summary>
		/// Dictionary.Add throws if the item is already in the list. A new item is subscribed only
		/// when SomethingHasChanged already has handlers, matching the add accessor.
		/// </summary>
		public void AddGameItem(GameItem item, bool ignoreDependencies, int count, bool takePromoIntoAccount)
		{
            _gameItems.Add(item, new GameItemInfoWithinShopEntry(ignoreDependencies, count, takePromoIntoAccount));
            if (_somethingHasChanged != null)
                item.OwnedCountHasChanged += OnOwnedCountHasChanged;
		}

        public bool RemoveItem(GameItem item)
        {
            if (!_gameItems.ContainsKey(item))
			{
                return false;
            }

            _gameItems.Remove(item);

            return(true);
        }

        /// <summary>
        /// Removes at most the first item with this name. Removal waits until after the loop
        /// because a Dictionary cannot be changed while it is being enumerated.
        /// </summary>
        public bool RemoveItem(string name)
        {
            var itemToRemove = new System.Collections.Generic.List<GameItem>();
            foreach (var pair in _gameItems)
            {
                if (pair.Key.Name == name)
                {
                    itemToRemove.Add(pair.Key);
                    break;
                }
            }
            foreach (var item in itemToRemove)
            {
                _gameItems.Remove(item);
            }
            return itemToRemove.Count != 0;
        }

        public GameItem GetGameItem(string name)
        {
            foreach (var pair in _gameItems)
            {
                if (pair.Key.Name == name)
                {
                    return pair.Key;
                }
            }
            return null;
        }

        public System.Collections.Generic.ICollection<GameItem> Items
        {
            get
            {
                return _gameItems.Keys;
            }
        }
        /// <summary>
        /// Throws KeyNotFoundException for an item not in the list; otherwise returns a copy of its
        /// info.
        /// </summary>
        public GameItemInfoWithinShopEntry this[GameItem item]
        {
            get
            {
                return new GameItemInfoWithinShopEntry(_gameItems[item]);
            }
        }

        /// <summary>
        /// Simply the negation of IsConsumableOnly, so a list mixing consumable and non-consumable
        /// items also gives true.
        /// </summary>
        public bool IsNonConsumableOnly
        {
            get
            {
                return ! IsConsumableOnly;
            }
        }

        /// <summary>
        /// True when every item is consumable, including for an empty list.
        /// </summary>
        public bool IsConsumableOnly
        {
            get
            {
                return (Items.Where(gameItem => gameItem.Consumable).Count() == Items.Count);
            }
        }

        /// <summary>
        /// True only when every item has a positive owned count; an empty list also gives true.
        /// </summary>
        public bool IsOwned
        {
            get
            {
                return (Items.Where(gameItem => gameItem.IsOwned).Count() == Items.Count);
            }
        }

        public bool ContainsOwnedItemsReducingCost
        {
            get
            {
                return false;
            }
        }
    }
}
