/*
 * Holds inspector-assigned references for the level-end screen and drives two parts of it: the
 * distance readout and the animated reveal of the ad button. StandartConfigure writes the distance
 * and moves the record label so it follows the text. ShowAdButton runs as a coroutine that slides
 * the button in, waits for that slide to finish, then fades in the text and, when a sprite id is
 * set, the icon.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace TORVATIA.UI
{
    [System.Serializable]
    public class LevelEndedUIElements
    {
        [SerializeField]
        public tk2dSprite NewRecordSprite;
        [SerializeField]
        public ShadowTextMesh DistanceMesh;
        [SerializeField]
        public Transform CoinsTr;
        [SerializeField]
        public ShadowTextMesh CoinsMesh;
        [Header("Record")]
        [SerializeField]
        public Transform RecordMLabelTr;
        [SerializeField]
        public Transform RecordTimeTr;
        [SerializeField]
        public Transform RecordTr;
        [Header("Ad")]
        [SerializeField]
        public SimpleBtn adButton;
        [SerializeField]
        public tk2dTextMesh adText;
        [SerializeField]
        public tk2dSprite adIcon;

        [HideInInspector]
        public int adIconSpriteId = -1;
        [HideInInspector]
        public Transform SpecialObjTr;

        public void StandartConfigure(int distanceWent)
        {
            DistanceMesh.setText(TextFormatter.FormatNumber(distanceWent));
            // The label sits 0.2 units past the measured text length, so longer numbers push it
            // further along x.
            RecordMLabelTr.localPosition = new Vector3(DistanceMesh.getTextLenght() + 0.2f, RecordMLabelTr.localPosition.y, RecordMLabelTr.localPosition.z);
        }

        public IEnumerator ShowAdButton()
        {
            Transform adTransform = adButton.transform;
            adTransform.gameObject.SetActive(true);
            // With From(), the button starts at an x equal to the screen width in world units and
            // tweens back to its current spot over 0.2 seconds.
            adTransform.DOLocalMove(new Vector3(CameraConfig.ScreenWidth/ (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter), adTransform.localPosition.y, adTransform.localPosition.z), 0.2f).From();
            // Matching the tween length keeps the text hidden until the slide ends.
            yield return new WaitForSeconds(0.2f);
            adText.gameObject.SetActive(true);
            // From() fades the text from transparent to its current color.
            adText.DOColor(ColorPresets.TRANSPARENT, 0.2f).From();
            // The default of -1 leaves the icon hidden; any sprite id from 0 shows it.
            if (adIconSpriteId >= 0)
            {
                adIcon.gameObject.SetActive(true);
                adIcon.SetSprite(adIconSpriteId);
                adIcon.DOColor(ColorPresets.TRANSPARENT, 0.2f).From();
            }
        }
    }
}
