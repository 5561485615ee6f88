/*
 * Holds an item whose owned count lives in the current user save under its name, so two GameItem
 * objects with the same name share one count. Writes go through OwnedCount, which raises
 * OwnedCountHasChanged with the old and new values. The virtual methods read and write a
 * VirtualShopSave instead, seeded from the real count.
 */
namespace Valbezo
{
	public class GameItem : DependentElement
	{
        public delegate void OwnedCountHasChangedEvent(GameItem item, int oldValue, int newValue);
        public event OwnedCountHasChangedEvent OwnedCountHasChanged;

		public string Name{get;private set;}
		public bool Consumable{get;private set;}

	    public bool NonConsumableAndOwned
	    {
	        get {
	            return !Consumable && IsOwned;
	        }
	    }

		public GameItem(string name, bool consumable)
		{
			Name = name;
			Consumable = consumable;
		}

		// returns true if an owned consumable item was used
		public bool Use()
		{
			if((IsOwned)&&(Consumable))
			{
				this.OwnedCount--;
				return(true);
			}

            return false;
		}

		// returns true if can be given
		public bool Give(int quantity)
		{
			this.OwnedCount += quantity;
			return(true);
		}

        public void  SetOwnedCount(int quantity)
		{
			this.OwnedCount = quantity;
		}

        public void VirtuallyGive(int quantity, VirtualShopSave save)
		{
			int virtualOwnedCount;
			// The first virtual grant starts from the real count: owned 3 plus 2 stores 5, and a
			// second grant of 2 then stores 7. The real count is never touched.
			if(!save.GetEntry(EEnvDict.Shop, Name, out virtualOwnedCount))
			{
				virtualOwnedCount = OwnedCount + quantity;
			}

			else
			{
				virtualOwnedCount += quantity;
			}

			save.SetEntry(EEnvDict.Shop, Name, virtualOwnedCount);
		}

		public bool IsVirtuallyOwned(VirtualShopSave virtualSave)
		{
			int virtualOwnedCount;
			if(!virtualSave.GetEntry(EEnvDict.Shop, Name, out virtualOwnedCount))
			{
				virtualOwnedCount = OwnedCount;
			}

			return(virtualOwnedCount > 0);
		}

		public int OwnedCount
		{
			get
			{
				int ownedCount;
                if(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Shop, Name, out ownedCount))
				{
					return ownedCount;
				}
				else
				{
					return 0;
				}
			}
            
			set
			{
				int ownedCount;
				// The previous value, 0 when nothing was stored, is read only to report it to
				// listeners.
				if(!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Shop, Name, out ownedCount))
				{
					ownedCount = 0;
				}
				
				UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Shop, Name, value);
				if (OwnedCountHasChanged != null)
				{
					OwnedCountHasChanged(this, ownedCount, value);
				}
			}
		}

	    public bool IsOwned 
	    {
	        get {
	            return OwnedCount > 0;
	        }
	    }
	}
}
