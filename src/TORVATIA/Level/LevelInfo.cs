/*
 * Per-level settings component that the inspector fills in: menu placement, level type, gravity,
 * two currency awards, an experience coefficient, an unlock threshold, excluded part types and
 * text colors. On Awake each instance registers itself in CoreDataShop.AllLevelsInfo under its
 * levelName, and that is how other code, such as LevelInitial reading GravityForce, finds it. Most
 * properties pass straight through to the serialized fields. The award properties pack and unpack
 * a count and a currency type, and the excluded-parts setter replaces null.
 */
using UnityEngine;

using RC.Currency;

namespace TORVATIA.Level {
    public class LevelInfo : MonoBehaviour {

        [SerializeField]
        private string levelMenuPlaneName;

        [SerializeField]
        private LevelName levelName;

        [SerializeField]
        private int levelPositionInMenu;

        [SerializeField]
        private LevelType levelType;

        [SerializeField]
        private float gravityForce;

        /// <summary>
        /// Each award is kept as two serialized fields, a currency type and a count, so both can be
        /// set in the inspector; the AwardFor properties combine them.
        /// </summary>
        [SerializeField]
        private CurrencyType awardForFirstCompleteCurrType;

        [SerializeField]
        private int awardForFirstCompleteCount;

        [SerializeField]
        private CurrencyType awardForCompleteCurrType;

        [SerializeField]
        private int awardForCompleteCount;

        [SerializeField]
        private float expCoeff;

        [SerializeField]
        private int userLevelUnlocked;

        [SerializeField]
        private CoreDataShop.PartType[] excludeParts = new CoreDataShop.PartType[0];

        [SerializeField]
        private Color textColor = Color.white;

        [SerializeField]
        private Color textOutlineColor = new Color(0f, 0f, 0f, 0f);

        /// <summary>
        /// The dictionary entry is assigned, not added, so if two LevelInfo components share a
        /// levelName, the one whose Awake runs later replaces the other.
        /// </summary>
        private void Awake() {
            CoreDataShop.AllLevelsInfo[levelName] = this;
        }

        public string LevelMenuPlaneName {
            get {
                return levelMenuPlaneName;
            }
            set {
                levelMenuPlaneName = value;
            }
        }

        public LevelName LevelName {
            get {
                return levelName;
            }
            set {
                levelName = value;
            }
        }

        public int LevelPositionInMenu {
            get {
                return levelPositionInMenu;
            }
            set {
                levelPositionInMenu = value;
            }
        }

        public LevelType LevelType {
            get {
                return levelType;
            }
            set {
                levelType = value;
            }
        }

        public float GravityForce {
            get {
                return gravityForce;
            }
            set {
                gravityForce = value;
            }
        }

        /// <summary>
        /// A new CurrencyItem is built from the two fields on every read, so changing the returned
        /// item does not change this level; assign the property to change it.
        /// </summary>
        public CurrencyItem AwardForFirstComplete {
            get {
                return new CurrencyItem(awardForFirstCompleteCount, awardForFirstCompleteCurrType);
            }
            set {
                awardForFirstCompleteCount = value.Money;
                awardForFirstCompleteCurrType = value.CurrencyType;
            }
        }

        public CurrencyItem AwardForComplete {
            get {
                return new CurrencyItem(awardForCompleteCount, awardForCompleteCurrType);
            }
            set {
                awardForCompleteCount = value.Money;
                awardForCompleteCurrType = value.CurrencyType;
            }
        }

        public float ExpCoeff {
            get {
                return expCoeff;
            }
            set {
                expCoeff = value;
            }
        }

        public int UserLevelUnlocked {
            get {
                return userLevelUnlocked;
            }
            set {
                userLevelUnlocked = value;
            }
        }

        public CoreDataShop.PartType[] ExcludeParts {
            get {
                return excludeParts;
            }
            set {
                // Null is turned into an empty array so readers can loop over ExcludeParts without
                // a null check.
                if (value == null)
                {
                    excludeParts = new CoreDataShop.PartType[0];
                }
                else
                {
                    excludeParts = value;
                }
            }
        }

        /// <summary>
        /// Multiplies meters by expCoeff and casts to int, which truncates toward zero: with
        /// expCoeff 0.5 and 15 meters, 7.5 becomes 7.
        /// </summary>
        public int getExpByMeters(float meters) {
            return (int)(expCoeff * meters);
        }

        public Color TextColor {
            get {
                return textColor;
            }
            set {
                textColor = value;
            }
        }

        public Color TextOutlineColor {
            get {
                return textOutlineColor;
            }
            set {
                textOutlineColor = value;
            }
        }
    }
}
