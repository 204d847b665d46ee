using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BrivaRo.Store;

namespace EvneDor.Store.Core
{
    /// <summary>
    /// The store fronts a store manager sells from, looked up by front name and item name.
    /// </summary>
    public class StoreFrontCollection
    {
        #region Attributes

        // Every package encrypted so far, by any collection (a package is encrypted once in its life).
        private static readonly ConditionalWeakTable<object, object> s_EncryptedPackages = new ConditionalWeakTable<object, object>();

        private readonly StoreFront[] m_StoreFronts;
        private readonly Dictionary<string, StoreFront> m_StoreFrontsByName = new Dictionary<string, StoreFront>();

        #endregion

        /// <summary>
        /// Throws DuplicateStoreEntryException when two fronts share a name, two items of a front share a name, or two
        /// different items share an item id (purchases are recorded by item id).
        /// <para>
        /// With lEncryptPackages, every cost and reward package not encrypted before is encrypted, as loaded packages
        /// must be before their decrypted values are read.
        /// </para>
        /// </summary>
        public StoreFrontCollection(StoreFront[] lStoreFronts, bool lEncryptPackages)
        {
            m_StoreFronts = lStoreFronts ?? new StoreFront[0];

            Dictionary<int, StoreItem> lItemsById = new Dictionary<int, StoreItem>();

            foreach (StoreFront lFront in m_StoreFronts)
            {
                if (lFront == null)
                    continue;

                if (m_StoreFrontsByName.ContainsKey(lFront.Name ?? string.Empty))
                    throw new DuplicateStoreEntryException(string.Format("Store front '{0}' appears more than once.", lFront.Name));

                m_StoreFrontsByName[lFront.Name ?? string.Empty] = lFront;

                HashSet<string> lItemNames = new HashSet<string>();

                foreach (StoreItem lItem in lFront.Items ?? new StoreItem[0])
                {
                    if (lItem == null)
                        continue;

                    if (!lItemNames.Add(lItem.Name ?? string.Empty))
                        throw new DuplicateStoreEntryException(string.Format("Store item '{0}' appears more than once in store front '{1}'.", lItem.Name, lFront.Name));

                    StoreItem lSameId;
                    if (lItemsById.TryGetValue(lItem.ItemId, out lSameId) && lSameId != lItem)
                        throw new DuplicateStoreEntryException(string.Format("Store items '{0}' and '{1}' share the item id {2}.", lSameId.Name, lItem.Name, lItem.ItemId));

                    lItemsById[lItem.ItemId] = lItem;
                }
            }

            if (lEncryptPackages)
                EncryptPackages();
        }

        #region Accessors

        public StoreFront[] StoreFronts
        {
            get { return m_StoreFronts; }
        }

        /// <summary>
        /// The front of that name, or null.
        /// </summary>
        public StoreFront GetStoreFront(string lStoreFrontName)
        {
            StoreFront lFront;
            m_StoreFrontsByName.TryGetValue(lStoreFrontName ?? string.Empty, out lFront);
            return lFront;
        }

        /// <summary>
        /// The item of that name in the named front, or null when either is missing.
        /// </summary>
        public StoreItem GetStoreItem(string lStoreFrontName, string lItemName)
        {
            StoreFront lFront = GetStoreFront(lStoreFrontName);

            if (lFront == null || lFront.Items == null)
                return null;

            foreach (StoreItem lItem in lFront.Items)
            {
                if (lItem != null && lItem.Name == lItemName)
                    return lItem;
            }

            return null;
        }

        /// <summary>
        /// Every item of every front, each once, in front order.
        /// </summary>
        public List<StoreItem> GetAllStoreItems()
        {
            List<StoreItem> lItems = new List<StoreItem>();

            foreach (StoreFront lFront in m_StoreFronts)
            {
                if (lFront == null || lFront.Items == null)
                    continue;

                foreach (StoreItem lItem in lFront.Items)
                {
                    if (lItem != null && !lItems.Contains(lItem))
                        lItems.Add(lItem);
                }
            }

            return lItems;
        }

        #endregion

        #region Internal

        /// <summary>
        /// Encrypt is not safe to repeat on a package, so a package shared by several items, or already encrypted by
        /// another collection built from the same objects, is not encrypted again.
        /// </summary>
        private void EncryptPackages()
        {
            foreach (StoreItem lItem in GetAllStoreItems())
            {
                if (lItem.Costs != null)
                {
                    foreach (StoreCostPackage lCost in lItem.Costs)
                    {
                        if (lCost != null && MarkEncrypted(lCost))
                            lCost.Encrypt();
                    }
                }

                if (lItem.Rewards != null)
                {
                    foreach (StoreRewardPackage lReward in lItem.Rewards)
                    {
                        if (lReward != null && MarkEncrypted(lReward))
                            lReward.Encrypt();
                    }
                }
            }
        }

        /// <summary>
        /// True the first time a package is seen.
        /// </summary>
        private static bool MarkEncrypted(object lPackage)
        {
            lock (s_EncryptedPackages)
            {
                object lMark;
                if (s_EncryptedPackages.TryGetValue(lPackage, out lMark))
                    return false;

                s_EncryptedPackages.Add(lPackage, lPackage);
                return true;
            }
        }

        #endregion
    }
}
