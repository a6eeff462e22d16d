/*
 * Stores a book as a list of pages, each a resource reference with a thumbnail, together with a
 * background sprite, a recordable flag and a hidden-object allocation setting. The page getters
 * read the pages list live. A context-menu command raises OnUpdateAllSpecifiedBookCounts with this
 * asset as its argument.
 */
namespace Acronym
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    
    /// <summary>
    /// Storage class for the book assets.
    /// </summary>
    public class BookAsset : ScriptableObject
    {
        public enum HiddenObjectAllocation { OnePerPage, SpecifyCount }

        /// <summary>
        /// A page asset in the BSG.
        /// </summary>
        [Serializable]
        public class Page
        {
            public ResourceReference page;
            public Sprite thumbnail;
        }

        public Sprite bgSprite;
        public List<Page> pages;

        /// <summary>
        /// Denotes that this book asset can be recorded.
        /// </summary>
        public bool recordable;
        
        /// <summary>
        /// The hidden object allocation mode.
        /// </summary>
        public HiddenObjectAllocation ObjectAllocation;

        /// <summary>
        /// The number of hiddenObjects that will be randomly allocated.
        /// </summary>
        [MinValue(0f)]
        public int HiddenObjectSpecifiedCount;

        /// <summary>
        /// Raised only from the context-menu command below. Nothing happens when no handler is
        /// attached.
        /// </summary>
        public event Action<BookAsset> OnUpdateAllSpecifiedBookCounts;

        [ContextMenu("Update All Specified Book Counts")]
        private void UpdateAllSpecifiedBookCounts()
        {
            if (this.OnUpdateAllSpecifiedBookCounts != null)
            {
                this.OnUpdateAllSpecifiedBookCounts.Invoke(this);
            }
        }

        public int PageCount
        {
            get { return this.pages.Count; }
        }

        /// <summary>
        /// Builds a new array on every read, with one entry per page in page order. An entry is
        /// null wherever a page has no thumbnail.
        /// </summary>
        public Sprite[] Thumbnails
        {
            get
            {
                var thumbnails = new Sprite[this.pages.Count];
                for (int i = 0; i < this.pages.Count; i++)
                {
                    thumbnails[i] = this.pages[i].thumbnail;
                }

                return thumbnails;
            }
        }

        /// <summary>
        /// Returns the page's resource reference when 0 &lt;= index &lt; PageCount, and null for
        /// any index outside that range instead of throwing.
        /// </summary>
        public ResourceReference this[int index]
        {
            get
            {
                if (index >= 0 && index < this.PageCount)
                {
                    return this.pages[index].page;
                }

                return null;
            }
        }

        /// <summary>
        /// OnePerPage gives one object per page, so a 12-page book yields 12. SpecifyCount returns
        /// HiddenObjectSpecifiedCount whatever the page count.
        /// </summary>
        public int HiddenObjectCount
        {
            get
            {
                return (this.ObjectAllocation == HiddenObjectAllocation.OnePerPage)
                    ? this.PageCount
                    : this.HiddenObjectSpecifiedCount;
            }
        }
    }
}
