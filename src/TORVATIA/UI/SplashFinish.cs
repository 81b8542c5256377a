/*
 * Runs the end-of-level success screen: when enabled it sets the header sprite from the current
 * game mode, hooks the ad button and rewarded-video result, lets the game mode prepare the screen,
 * and plays a success sound. startAnimationPlay first hides nothing itself, relying on
 * setStartElementState having hidden the pieces, then reveals them one by one with DOTween while
 * coroutine waits match each tween's length. Only after the whole sequence ends does
 * buttonIsActive become true, which gates the ad button handler. Reward handling for a finished
 * video is left to the current game mode.
 */
using UnityEngine;

using DG.Tweening;

using TORVATIA.SDK;

namespace TORVATIA.UI {

	public class SplashFinish : SplashLevelEnded
	{

		private const float contentZone = 678f;

		/// <summary>
		/// Read only at the end of startAnimationPlay: when true the hint container fades in,
		/// otherwise it stays hidden; it is hidden in the inspector, so its value comes from code.
		/// </summary>
		[HideInInspector]
		public bool needEnableHintAnimation;

		[SerializeField]
		private Transform completeSpriteTr;
		[SerializeField]
		private Transform recordTimeTr;
		[SerializeField]
		private ShadowTextMesh bigTimeFrame;
		[SerializeField]
		private ShadowTextMesh smallTimeFrame;
		[SerializeField]
		private tk2dSprite newTimeRecord;

		[Header("Hint")]
		[SerializeField]
		private GameObject completeHintContainer;
		[SerializeField]
		private tk2dTextMesh completeHint;
		[SerializeField]
		private tk2dBaseSprite completeHintIcon;


		/// <summary>
		/// Handlers added here are removed in OnDisable; without that pairing, each re-enable would
		/// add another subscription and one tap or video result would run the handler several
		/// times.
		/// </summary>
		protected override void OnEnable() {
			setHeaderSprite();

			CoreData.gameMode.SplashFinish_OnEnable();

			UiElements.adButton.OnButtonClick += watchVideoBtnClick;
			MobMediationSDK.OnAdRewardedVideoResult += onAdRewardedVideoResult;

			base.OnEnable();
			
			CoreData.gameMode.SplashFinish_AppsFlyerSdkOnSplashFinish();

			AudioManager.PlayFx(AudioManager.ClipNameID.UI_LevelEndFinish);
		}
		
		protected override void OnDisable() {
			UiElements.adButton.OnButtonClick -= watchVideoBtnClick;
			MobMediationSDK.OnAdRewardedVideoResult -= onAdRewardedVideoResult;
				
			base.OnDisable();
		}
		
		protected override void savePositionOfElement() {
			base.savePositionOfElement();
			
			// The header's laid-out position is saved so the intro animation can start it
			// off-screen and later move it back to exactly this spot.
			headerSpriteLocalPosition = completeSpriteTr.transform.localPosition;
		}
		
		/// <summary>
		/// Everything startAnimationPlay reveals is hidden here first, so the screen opens empty
		/// and each piece appears in sequence.
		/// </summary>
		protected override void setStartElementState() {
			base.setStartElementState();

			UiElements.RecordTr.gameObject.SetActive(false);
			recordTimeTr.gameObject.SetActive(false);
			completeSpriteTr.gameObject.SetActive(false);
			completeHintContainer.SetActive(false);
			UiElements.adButton.gameObject.SetActive(false);
			UiElements.adText.gameObject.SetActive(false);
			UiElements.adIcon.gameObject.SetActive(false);
		}
		
		protected override System.Collections.IEnumerator startAnimationPlay() {
			yield return null;
			
			mdlfadeSlicedSprite.gameObject.SetActive(true);

			// The header starts half a screen height below centre in local units; for example a
			// 1080 pixel screen with zoom 1 and 100 pixels per meter gives y = -1080 / 100 / 2 =
			// -5.4, keeping the saved x and z.
			completeSpriteTr.localPosition = new Vector3(headerSpriteLocalPosition.x, -CameraConfig.ScreenHeight / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter) / 2, headerSpriteLocalPosition.z);
			completeSpriteTr.localScale = ScalePresets.ZOOM_0_5;
			completeSpriteTr.gameObject.SetActive(true);
			// The header pops from 0.5 to 1.5 in 0.1 s, then settles to 1 in 0.2 s; each
			// WaitForSeconds equals the tween length so the next step starts after the previous
			// one ends.
			completeSpriteTr.DOScale(1.5f, 0.1f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.1f);
			
			completeSpriteTr.DOScale(1f, 0.2f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.2f);
			
			fadeSlicedSprite.gameObject.SetActive(true);
			completeSpriteTr.DOLocalMove(headerSpriteLocalPosition, 0.3f).SetEase(Ease.Linear);
			
			// From() makes the fade sprite animate from transparent to its current colour, so it
			// fades in while the header slides up.
			fadeSlicedSprite.DOColor(ColorPresets.TRANSPARENT, 0.3f).From().SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.3f);

			if (CoreData.gameMode is GameModeChallenges)
				yield return new WaitForSeconds(0.2f);

			// The coins row is shown only when its text mesh holds some text.
			if (!UiElements.CoinsMesh.text.Equals(string.Empty)) {
				UiElements.CoinsTr.gameObject.SetActive(true);
				UiElements.CoinsTr.DOScale(0f, 0.2f).From().SetEase(Ease.Linear);
				yield return new WaitForSeconds(0.2f);
			}

			// A missing special object only logs a warning, but the 0.2 s pause after this block
			// still runs in both cases.
			if (UiElements.SpecialObjTr == null) {
				Debug.LogWarning("SplashFinish.startAnimationPlay (951654) : name:" + name + " gameMode.Id:" + CoreData.gameMode.Id);
			}
			else {
				UiElements.SpecialObjTr.gameObject.SetActive(true);
				UiElements.SpecialObjTr.DOScale(0f, 0.2f).From().SetEase(Ease.Linear);
			}
			yield return new WaitForSeconds(0.2f);

			// The record row is revealed only in the GumblerGame mode; otherwise it stays hidden
			// from setStartElementState.
			if (CoreData.gameMode == CoreData.GameModes.GumblerGame) {
				UiElements.RecordTr.gameObject.SetActive(true);
				UiElements.RecordTr.DOScale(0f, 0.2f).From().SetEase(Ease.Linear);
				yield return new WaitForSeconds(0.2f);
			}

			lowerCenterAnchor.gameObject.SetActive(true);
			lowerCenterAnchor.DOScale(0f, 0.2f).From().SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.2f);
			
			if (needEnableHintAnimation) {
				completeHintContainer.SetActive(true);
				completeHint.DOColor(ColorPresets.TRANSPARENT, 0.2f).From().SetEase(Ease.Linear);
				// The icon fades in only if it is already active, so an icon switched off
				// elsewhere stays off.
				if (completeHintIcon.gameObject.activeSelf)
					completeHintIcon.DOColor(ColorPresets.TRANSPARENT, 0.2f).From().SetEase(Ease.Linear);
			} else {
				completeHintContainer.SetActive(false);
			}
			
			if (CoreData.gameMode.SplashFinish_WatchAdsBtn(UiElements)) {
				yield return UiElements.ShowAdButton();
				yield return new WaitForSeconds(0.2f);
			}

			EveryplaySDK.StopRecording();
			
			// Set last, so ad button taps during the intro are ignored by watchVideoBtnClick.
			buttonIsActive = true;
		}


		private void setHeaderSprite() {
			int completeIndex = (int)(CoreData.gameMode.HeaderSprite);
			HeaderSprite.SetSprite(completeIndex);
		}

		private void watchVideoBtnClick(object obj) {
			if (!buttonIsActive)
				return;

			// With no rewarded video available the tap does nothing; the splash name is passed as
			// the placement.
			if (MobMediationSDK.IsRewardedVideoAvalible()) {
				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("SplashFinish.watchVideoBtnClick : ShowRewardedVideo");

				MobMediationSDK.ShowRewardedVideo(splashName.ToString());
			}
		}

		private void onAdRewardedVideoResult(bool success) {
			if (success) {
				CoreData.gameMode.SplashFinish_onAdRewardedVideoResult();
			} else {
				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("SplashFinish.onAdRewardedVideoResult : RewardedVideo failed");
			}
			// Both success and failure hide the ad button, text and icon, so this screen offers
			// only one video attempt.
			UiElements.adButton.gameObject.SetActive(false);
			UiElements.adText.gameObject.SetActive(false);
			UiElements.adIcon.gameObject.SetActive(false);
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("SplashFinish.onAdRewardedVideoResult : RewardedVideo complete");
		}
		
	}
	
}
