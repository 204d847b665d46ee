using System.Collections.Generic;

namespace EvneDor.StaticDataAPI.StaticDataCache
{
    /// <summary>
    /// Static data cache of the "Generic" sector: game settings the server can change, read by
    /// GenericDataController, as a document {"ShowAdButton": bool, "AdvertGemReward": number}.
    /// </summary>
    public class GenericDataCacheManager : StaticDataCache
    {
        private static GenericDataCacheManager m_Instance;

        public static GenericDataCacheManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new GenericDataCacheManager();
                }

                return m_Instance;
            }
        }

        public override string SectorName
        {
            get { return "Generic"; }
        }

        protected override bool RuntimeValidate(Dictionary<string, object> content)
        {
            return IsValidDocument(content);
        }

        protected override bool BuildtimeValidate(Dictionary<string, object> content)
        {
            return IsValidDocument(content);
        }

        /// <summary>
        /// Both keys must be there: GenericDataController casts ShowAdButton to bool and converts
        /// AdvertGemReward to int.
        /// </summary>
        private static bool IsValidDocument(Dictionary<string, object> content)
        {
            if (content == null)
            {
                return false;
            }

            object lShowAdButton;
            object lAdvertGemReward;
            return content.TryGetValue("ShowAdButton", out lShowAdButton) && lShowAdButton is bool
                && content.TryGetValue("AdvertGemReward", out lAdvertGemReward)
                && (lAdvertGemReward is long || lAdvertGemReward is int || lAdvertGemReward is double);
        }
    }
}
