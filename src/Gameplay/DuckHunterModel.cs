/*
 * Registers remote settings for ad display, starts their download through a SafeModel, and answers
 * ad and banner questions from the settings it holds. Init must finish building the description
 * before SafeModel is created, since the description is handed to its constructor; the query
 * methods read safeModel.settings and so need Init to have run.
 */
using UnityEngine;
using Common.Utils;
using Common.Model;

namespace Gameplay
{
    public class DuckHunterModel : MonoBehaviourSingleton<DuckHunterModel>
    {
        const int version = 1;

        SafeModel safeModel;
        ModelDescription modelDescription;

        /// <summary>
        /// Only these ids are accepted by the per-state ad queries; keys are built from them, for
        /// example "ad.pause.probability" and "ad.pause.minsessions".
        /// </summary>
        string[] allowedStateIds = new string[]{ "title.screen", "pause", "game.over", "gameplay" };

        public override void Init()
        {
            base.Init();

            modelDescription = new ModelDescription(version);

            //create description for model about showing ads
            foreach (string stateId in allowedStateIds)
            {
                // Probability keys are registered with a float and session keys with an int,
                // matching the GetFloat and GetInt calls that read them back.
                modelDescription.AddDescription("ad." + stateId + ".probability", 0.0f);
                modelDescription.AddDescription("ad." + stateId + ".minsessions", 0);
            }

            //global banner settings
            modelDescription.AddDescription(keyGlobalBannerRequirementMinSessionsId(), 0);
            modelDescription.AddDescription(keyGlobalBannerRequirementMinLevelsID(), 0);
            modelDescription.AddDescription(keyGlobalBannerRequirementLevelsDividerID(), 0);
            modelDescription.AddDescription(keyGlobalBannerRequirementProbabilityID(), 0.0f);

            safeModel = new SafeModel(DuckHunterConnectionInfo.GAME_NAME, DuckHunterConnectionInfo.GetHomeURL(), modelDescription, SafeModel.Mode.GET_CONTENT);
            safeModel.StartDownloadFromServer(this);
        }

        public float AdProbabilityForState(string stateId)
        {
            // Unknown ids are logged and answered with zero without touching the settings.
            if (!StateIdExists(stateId))
            {
                Debug.LogWarning("No stateId: " + stateId);
                return 0.0f;
            }

            return safeModel.settings.GetFloat("ad." + stateId + ".probability");
        }

        public int AdMinSessionsForState(string stateId)
        {
            if (!StateIdExists(stateId))
            {
                Debug.LogWarning("No stateId: " + stateId);
                return 0;
            }

            return safeModel.settings.GetInt("ad." + stateId + ".minsessions");
        }

        bool StateIdExists(string stateId)
        {
            foreach(string s in allowedStateIds)
            {
                if (stateId == s)
                    return true;
            }

            return false;
        }

        public bool HasToShowGlobalBanner()
        {
            int minSessions = safeModel.settings.GetInt(keyGlobalBannerRequirementMinSessionsId());
            int minLevels = safeModel.settings.GetInt(keyGlobalBannerRequirementMinLevelsID());
            int levelsDivider = safeModel.settings.GetInt(keyGlobalBannerRequirementLevelsDividerID());
            float probability = safeModel.settings.GetFloat(keyGlobalBannerRequirementProbabilityID());

            return RequirementsFulfilled(minSessions, minLevels, levelsDivider, probability);
        }

        bool RequirementsFulfilled(int minSessions, int minLevels, int levelsDivider, float probability)
        {
            int sessions = PlayerSession.GetSessionNo();

            // The session count must be strictly greater: with minsessions 3 the banner can appear
            // from session 4 on.
            if (sessions <= minSessions)
                return false;

            // Random.value is rolled on every call, so repeated calls can answer differently; with
            // probability 0.25 about a quarter of calls pass this check, and with 1 every call
            // does.
            if (Random.value > probability)
                return false;

            return true;
        }
       
        /// <summary>
        /// These methods produce the global banner keys, so registration and lookup share one
        /// string each.
        /// </summary>
        string keyGlobalBannerRequirementMinSessionsId()
        {
            return "global.banner.minsessions";
        }
        string keyGlobalBannerRequirementMinLevelsID()
        {
            return "global.banner.minlevels";
        }
        string keyGlobalBannerRequirementLevelsDividerID()
        {
            return "global.banner.levelsdivider";
        }
        string keyGlobalBannerRequirementProbabilityID()
        {
            return "global.banner.probability";
        }
        
    }
}
