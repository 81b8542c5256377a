/*
 * Runs the level-failure screen: on enable it snapshots the game state into spashGameState, picks
 * the header sprite and hint text from it, sets up the checkpoint buttons and hooks all button and
 * video events. After the reveal animation sets buttonIsActive, the player can pay coins or watch
 * a video to restart from the last checkpoint, watch a video for fuel or coins, or open the
 * level's replays. One rewarded-video handler serves both video kinds, so
 * showAdForCheckpointWasClicked records which button started the video and completeAction reads it
 * when the result arrives. A checkpoint restart goes through ResetAllParams, which restores level
 * state saved at the checkpoint and closes the splash.
 */
using UnityEngine;

using System.Collections.Generic;

using DG.Tweening;

using TORVATIA.SDK;
using RC.Currency;
using RC.CarElement;

namespace TORVATIA.UI {

	public class SplashLevelEnd : SplashLevelEnded
	{
		/// <summary>
		/// Invoked by ResetAllParams without a null check, so both checkpoint buttons require a
		/// subscriber before they do anything.
		/// </summary>
		public static event CheckPoint.CheckPointAction OnCheckpointStartLoading;

		[SerializeField]
		private Transform failureReasonSpriteTr;
		[SerializeField]
		private Transform failureReasonHintTr;
		[SerializeField]
		private Transform recordTimeTr;
		[SerializeField]
		private tk2dTextMesh failureReasonHint;
		[SerializeField]
		private tk2dTextMesh checkPointBtnCoinsTextmesh;
		[SerializeField]
		private tk2dTextMesh checkPointBtnVideoTextmesh;
		[SerializeField]
		private tk2dTextMesh checkPointDescriptionTextmesh;
		[SerializeField]
		private SimpleBtn checkPointBtnVideo;
		[SerializeField]
		private SimpleBtn checkPointBtnCoins;
		[SerializeField]
		private SimpleBtn btnWatchLevelReplays;
		
		/// <summary>
		/// Set to false and not read anywhere in this class.
		/// </summary>
		private bool showAdForCheckpoint = false;
		/// <summary>
		/// Routes the next successful video: true means checkpoint restart, false means refuel or
		/// coin reward by spashGameState.
		/// </summary>
		private bool showAdForCheckpointWasClicked = false;
		/// <summary>
		/// Snapshot of CoreData.gameState taken in SetFailureReasonSprite; later handlers read this
		/// copy, so a later change to the global state, such as a checkpoint purchase, does not
		/// change which video reward is given.
		/// </summary>
		private CoreData.GameState spashGameState;

		
		
		protected override void OnDestroy() {
			base.OnDestroy();
		}
		
		protected override void Start() {
			base.Start();
		}
		
		/// <summary>
		/// SetFailureReasonSprite runs first so spashGameState is set before the game mode, the
		/// checkpoint buttons and the base class act; each subscription here is undone in
		/// OnDisable.
		/// </summary>
		protected override void OnEnable() {
			checkPointBtnVideo.OnButtonClick    += checkPointButtonVideoClick;
			checkPointBtnCoins.OnButtonClick    += checkPointButtonCoinsClick;
			btnWatchLevelReplays.OnButtonClick  += btnVatchLevelReplaysClick;
			UiElements.adButton.OnButtonClick   += watchVideoBtnClick;
			MobMediationSDK.OnAdRewardedVideoResult += onAdRewardedVideoResult;

			// Keeps the coin amount shown on the ad text in step with the video reward while this
			// screen is up.
			CoreDataShop.Purchases[CoreDataShop.PurchaseType.WATCH_VIDEO].onUpdate += videoAwardChanged;

			SetFailureReasonSprite();

			CoreData.gameMode.SplashLevelEnd_OnEnable();

			UpdateCheckpointButtonsState();

			base.OnEnable();

			AudioManager.PlayFx(AudioManager.ClipNameID.UI_LevelEndFail);
		}
		
		protected override void OnDisable() {
			base.OnDisable();
			
			checkPointBtnVideo.OnButtonClick    -= checkPointButtonVideoClick;
			checkPointBtnCoins.OnButtonClick    -= checkPointButtonCoinsClick;
			UiElements.adButton.OnButtonClick   -= watchVideoBtnClick;
			btnWatchLevelReplays.OnButtonClick  -= btnVatchLevelReplaysClick;
			MobMediationSDK.OnAdRewardedVideoResult -= onAdRewardedVideoResult;

			CoreDataShop.Purchases[CoreDataShop.PurchaseType.WATCH_VIDEO].onUpdate -= videoAwardChanged;
		}
		
		protected override void savePositionOfElement() {
			base.savePositionOfElement();
			
			headerSpriteLocalPosition = failureReasonSpriteTr.transform.localPosition;
		}
		
		/// <summary>
		/// Hides what startAnimationPlay later reveals, including the replay button, whose final
		/// visibility the game mode decides at the end of the animation.
		/// </summary>
		protected override void setStartElementState() {
			base.setStartElementState();
			
			failureReasonSpriteTr.gameObject.SetActive(false);
			failureReasonHintTr.gameObject.SetActive(false);
			recordTimeTr.gameObject.SetActive(false);
			UiElements.adButton.gameObject.SetActive(false);
			UiElements.adText.gameObject.SetActive(false);
			UiElements.adIcon.gameObject.SetActive(false);
			btnWatchLevelReplays.gameObject.SetActive(false);
		}
		
		protected override System.Collections.IEnumerator startAnimationPlay() {
			yield return null;
			
			mdlfadeSlicedSprite.gameObject.SetActive(true);
			
			failureReasonSpriteTr.localPosition = new Vector3(headerSpriteLocalPosition.x, -CameraConfig.ScreenHeight / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter) / 2, headerSpriteLocalPosition.z);
			failureReasonSpriteTr.localScale = ScalePresets.ZOOM_0_5;
			failureReasonSpriteTr.gameObject.SetActive(true);
			failureReasonSpriteTr.DOScale(1.5f, 0.1f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.1f);
			failureReasonSpriteTr.DOScale(1f, 0.2f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.2f);
			
			fadeSlicedSprite.gameObject.SetActive(true);
			failureReasonSpriteTr.DOLocalMove(headerSpriteLocalPosition, 0.3f).SetEase(Ease.Linear);
			fadeSlicedSprite.DOColor(ColorPresets.TRANSPARENT, 0.3f).From().SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.3f);
			
			// Unlike the success screen, the record time and record rows are always revealed here,
			// regardless of game mode.
			Transform specialObjTr = recordTimeTr;
			specialObjTr.gameObject.SetActive(true);
			specialObjTr.DOScale(0f, 0.2f).From().SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.2f);
			
			if (!UiElements.CoinsMesh.text.Equals(string.Empty)) {
				UiElements.CoinsTr.gameObject.SetActive(true);
				UiElements.CoinsTr.DOScale(0f, 0.2f).From().SetEase(Ease.Linear);
				yield return new WaitForSeconds(0.2f);
			}

			UiElements.RecordTr.gameObject.SetActive(true);
			UiElements.RecordTr.DOScale(0f, 0.2f).From().SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.2f);

			lowerCenterAnchor.gameObject.SetActive(true);
			lowerCenterAnchor.DOScale(0f, 0.2f).From().SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.2f);
			
			failureReasonHintTr.gameObject.SetActive(true);
			failureReasonHint.DOColor(ColorPresets.TRANSPARENT, 0.2f).From().SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.2f);
			
			// The replay button appears only at the end of the sequence, and only if the game mode
			// allows it.
			btnWatchLevelReplays.gameObject.SetActive(CoreData.gameMode.SplashLevelEnd_WatchReplayBtn);

			// The ad button offer depends on the captured failure state, not the live game state.
			if (CoreData.gameMode.SplashLevelEnd_WatchAdsBtn(spashGameState, UiElements)) {
				yield return UiElements.ShowAdButton();
				yield return new WaitForSeconds(0.2f);
			}
			
			EveryplaySDK.PauseRecording();
			
			// Until this point the ad button handler ignores taps; the checkpoint and replay
			// handlers do not check this flag.
			buttonIsActive = true;
		}
		
		
		private void SetFailureReasonSprite() {
			// The failure state is captured once per enable; watchVideoBtnClick and completeAction
			// read this copy.
			spashGameState = CoreData.gameState;
			
			int failureReasonIndex;
			// Each failure state selects a header sprite index; any other state falls back to the
			// same index as pilotDown.
			switch (spashGameState) {
				case CoreData.GameState.pilotDown : failureReasonIndex = 72; break;
				case CoreData.GameState.fuelEmpty : failureReasonIndex = 73; break;
				case CoreData.GameState.timeIsOwer : failureReasonIndex = 69; break;
				default : failureReasonIndex = 72; break;
			}
			
			// The game mode fills in both the failure hint and the ad button text.
			CoreData.gameMode.SplashLevelEnd_FailureReason(failureReasonHint, UiElements.adText);
			
			HeaderSprite.SetSprite(failureReasonIndex);
		}
		
		private void btnVatchLevelReplaysClick(object sender) {
			// With no current level the placeholder in the URL template is replaced with an empty
			// name.
			string challengeName = CoreData.CurrentLevel != null ? CoreData.gameMode.GetLevelNameForShareVideo(CoreData.CurrentLevel.levelID) : string.Empty;
			Application.OpenURL(URLPresets.EveryplayLevelRequest.Replace(TextPresets.TEXT, challengeName));
			
			Analytics.Instance.LogEventWatchReplay(splashName.ToString());
		}
		
		private void watchVideoBtnClick(object obj) {
			if (!buttonIsActive)
				return;
			
			// Both branches show the same video and differ only in their log line; which reward is
			// granted is decided later in completeAction from spashGameState.
			switch (spashGameState) {
				case CoreData.GameState.fuelEmpty:
					if (MobMediationSDK.IsRewardedVideoAvalible()) {
						if (SplashDevMenu.isLogDebugInfo)
							Debug.Log("SplashLevelEnd.watchVideoBtnClick : ShowAd zoneIDfuel");

						ShowAd();
					}
					break;
				default:
					if (MobMediationSDK.IsRewardedVideoAvalible()) {
						if (SplashDevMenu.isLogDebugInfo)
							Debug.Log("SplashLevelEnd.watchVideoBtnClick : ShowAd zoneIDcoins");

						ShowAd();
					}
					break;
			}
		}

		private void videoAwardChanged(object sender, System.EventArgs e) {
			tk2dTextMesh mesh = UiElements.adText;
			// The text is rewritten only while the ad text is active, and Commit is called so the
			// mesh shows the new value.
			if (mesh.gameObject.activeSelf) {
				mesh.text = CoreData.GetVideoViewBonus() + TextPresets.COINS;
				mesh.Commit();
			}
		}
		
		protected void checkPointButtonVideoClick(object sender) {
			// Does nothing when no checkpoint has been taken or nobody listens to
			// OnCheckpointStartLoading, since ResetAllParams needs both.
			if (CheckPoint.LastTakenCheckpoint != null && OnCheckpointStartLoading != null) {
				// The flag is set only when a video is shown, so a tap with no video available leaves
				// the next fuel or coin video as it is.
				if (MobMediationSDK.IsRewardedVideoAvalible()) {
					showAdForCheckpointWasClicked = true;
					if (SplashDevMenu.isLogDebugInfo)
						Debug.Log("SplashLevelEnd.checkPointButtonClick : ShowAd zoneIDcheckpoint");

					ShowAd();
				}
			}
		}
		
		protected void checkPointButtonCoinsClick(object sender) {
			if (CheckPoint.LastTakenCheckpoint != null && OnCheckpointStartLoading != null) {
				// When affordable, the state is set to restartFromCheckpoint before the coins are
				// charged and the level is reset; otherwise a message box shows the checkpoint
				// price.
				if (CurrencyManager.CanBuy(CheckPoint.LastTakenCheckpoint.PriceOfCheckpoint(), CurrencyType.COINS)) {
					CoreData.gameState = CoreData.GameState.restartFromCheckpoint;
					CurrencyManager.Buy(CheckPoint.LastTakenCheckpoint.PriceOfCheckpoint(), CurrencyType.COINS, CurrencyManager.REASON_OF_CHANGE.buy_checkpoint);
					ResetAllParams();
				}
				else {
					MessageBox.instance.showMessageBox(new CurrencyItem(CheckPoint.LastTakenCheckpoint.PriceOfCheckpoint(), CurrencyType.COINS));
				}
			}
		}
		
		
		private void ShowAd() {
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("SplashLevelEnd.ShowAd : ShowRewardedVideo");

			MobMediationSDK.ShowRewardedVideo(splashName.ToString());
		}
		
		private void onAdRewardedVideoResult(bool success) {
			if (success) {
				// completeAction uses showAdForCheckpointWasClicked to decide between a checkpoint
				// restart and a fuel or coin reward.
				completeAction(success);
			} else {
				// A failed checkpoint video does not make the next video a checkpoint restart.
				showAdForCheckpointWasClicked = false;
				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("SplashLevelEnd.onAdRewardedVideoResult : RewardedVideo failed");
			}
			// Both outcomes hide the ad button, text and icon and clear
			// GameController.needActiveSplashEnd.
			UiElements.adButton.gameObject.SetActive(false);
			UiElements.adText.gameObject.SetActive(false);
			UiElements.adIcon.gameObject.SetActive(false);
			GameController.needActiveSplashEnd = false;
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("SplashLevelEnd.onAdRewardedVideoResult : RewardedVideo complete");
		}
		
		private void UpdateCheckpointButtonsState(){
			// The checkpoint container is shown, with its price and labels, only when a checkpoint
			// has been taken.
			if (CheckPoint.LastTakenCheckpoint != null) {
				checkPointContainer.gameObject.SetActive(true);
				checkPointBtnCoinsTextmesh.text = CheckPoint.LastTakenCheckpoint.PriceOfCheckpoint().ToString() + TextPresets.COINS;
				checkPointBtnVideoTextmesh.text = TextPresets.Get(TextPresets.Watch_AD);
				checkPointDescriptionTextmesh.text = TextPresets.Get(TextPresets.CHECKPOINT_DESCRIPTION);

			} else {
				checkPointContainer.gameObject.SetActive(false);
			}
		}

		private void ResetAllParams(){
			// Listeners are notified first, before any level values are restored from the
			// checkpoint.
			OnCheckpointStartLoading(CheckPoint.LastTakenCheckpoint);

			// The checkpoint's x position is divided by METRIC_COEFF and truncated; for example x
			// = 250 with a coefficient of 10 logs 25.
			int checkpointPosition = (int) (CheckPoint.LastTakenCheckpoint.transform.localPosition.x / CarBlackBox.METRIC_COEFF);
			Analytics.Instance.LogEventCheckpointUse(CoreData.CurrentLevel.levelID, CheckPoint.LastTakenCheckpoint.name, checkpointPosition, CheckPoint.LastTakenCheckpoint.countOfTry);

			CoreData.CurrentLevel.energy = CheckPoint.LastTakenCheckpoint.checkpointSettings.energy;
			CoreData.CurrentLevel.energyLimit = CheckPoint.LastTakenCheckpoint.checkpointSettings.energyLimit;
			CoreData.CurrentLevel.energyRealLimit = CheckPoint.LastTakenCheckpoint.checkpointSettings.energyRealLimit;
			CoreData.CurrentLevel.turboIsActivated = CheckPoint.LastTakenCheckpoint.checkpointSettings.turboIsActivated;
			CoreData.CurrentLevel.anyPartWasBroken = CheckPoint.LastTakenCheckpoint.checkpointSettings.anyPartWasBroken;
			RoofJoint.EnableRoofJoint = CheckPoint.LastTakenCheckpoint.checkpointSettings.cabinRoofIsAlive;

			// The restored roof state is applied only to the first cabin part found; the loop
			// stops after it.
			foreach (Part part in RoverImpact.AllRoverParts) {
				if (part.Info.Type == CoreDataShop.PartType.cabin) {
					PartSPrCabin cabin = part.GetComponent<PartSPrCabin>();
					cabin.roofJoint.SwitchRoof (RoofJoint.EnableRoofJoint);
					break;
				}
			}
			
			// Flight time and collected coins restart from zero rather than from checkpoint
			// values.
			CoreData.CurrentLevel.flightTime = 0;
			CoreData.CurrentLevel.Coin = 0;

			CarBlackBox.ClearAllStats ();
			CarBlackBox.ResetPrevCabinPosition ();

			BaseLoot.ActivateLootsOfType (BaseLoot.LootType.Battary);
			
			CoreData.CurrentLevel.mileage = CheckPoint.LastTakenCheckpoint.checkpointSettings.mileage;
			CoreData.CurrentLevel.progress = CheckPoint.LastTakenCheckpoint.checkpointSettings.progress;
			CoreData.CurrentLevel.totalDistanceTravelled = CheckPoint.LastTakenCheckpoint.checkpointSettings.totalDistanceTravelled;
			
			List<double> timePointsBeforeCheckpoint = new List<double>();
			// Keeps only the time points recorded before the checkpoint; with five points and
			// lastTimePointIndex 3, entries 0 to 2 remain.
			for (int index = 0; index < CheckPoint.LastTakenCheckpoint.checkpointSettings.lastTimePointIndex; index++) {
				timePointsBeforeCheckpoint.Add(CoreData.CurrentLevel.RealTimePoint[index]);
			}
			CoreData.CurrentLevel.RealTimePoint = timePointsBeforeCheckpoint;

			// A new dictionary is built from the saved counts so later part changes do not alter
			// the checkpoint's saved copy.
			RoverImpact.countOfActivePart = new Dictionary<CoreDataShop.PartType, int>(RoverImpact.checkPointSavedcountOfActivePart);
			// If a turbine is fitted but turbo was not active at the checkpoint, the jet button
			// goes back to its normal state.
			if (RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.turbine) > 0 && CoreData.CurrentLevel.turboIsActivated == false) {
				CarController.btnJetState = CarController.BtnJetState.Normal;
			}

			CoreData.gameMode.ReturnToGame();
			CoreData.CurrentLevel.CountOfUsingCheckpoint++;

			CloseSplash();


			// An active recording is stopped before a new one starts, so the restarted run gets
			// its own recording.
			if (EveryplaySDK.VideoBufferIsActive)
				EveryplaySDK.StopRecording();

			EveryplaySDK.StartRecording();
		}

		#region CompleteAction

		private void completeAction(bool success) {
			// The flag is cleared before the restart so the next video result is not taken as
			// another checkpoint restart.
			if (showAdForCheckpointWasClicked) {
				#region CheckPoint video were watched
				showAdForCheckpointWasClicked = false;
				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("SplashLevelEnd.completeAction : Video for checkpoint was finished.");
				
				CoreData.gameState = CoreData.GameState.restartFromCheckpoint;
				ResetAllParams();
				
				Analytics.Instance.LogEventFinishWatchAd(splashName.ToString(), "rewarded", "checkpoint");
				#endregion
			} else {
				#region LevelEnd video were watched
				// A fuel failure refuels the car; any other failure pays the video coin bonus,
				// counts a view for today and logs the reward.
				switch (spashGameState) {
					case CoreData.GameState.fuelEmpty:
						makeRefuel();
						break;
					default:
						int coinsBonus = CoreData.GetVideoViewBonus();
						if (this != null && SplashDevMenu.isLogDebugInfo)
							Debug.Log("SplashLevelEnd.completeAction : Awarded " + coinsBonus + " " + name);

						CoreData.TodayAdViewsCount++;
						CurrencyManager.AddMoney(coinsBonus, CurrencyType.COINS, CurrencyManager.REASON_OF_CHANGE.rewarded_video_level_end);
						Analytics.Instance.LogEventFinishWatchAd(splashName.ToString(), "rewarded", CurrencyType.COINS.ToString(), coinsBonus);
						break;
				}
				// Set for both refuel and coin rewards, but not for a checkpoint restart.
				CoreData.CurrentLevel.alreadyActiveVideo = true;
				#endregion
			}
		}
		
		private void makeRefuel() {
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("SplashLevelEnd.completeAction : Video for fuel was finished.");
			
			CloseSplash();
			
			// Energy is refilled to energyRealLimit, the refuel count goes up, and one death by
			// fuel is taken back.
			CoreData.CurrentLevel.energy = CoreData.CurrentLevel.energyRealLimit;
			CoreData.CurrentLevel.countOfRefuel++;
			CoreData.CurrentLevel.totalDeathsByGazoline--;
			
			// This checks the live game state, not the snapshot: fuelEmpty resumes play, pilotDown
			// or criticalAltitude starts the level-end coroutine again by name, and any other
			// state is left unchanged.
			if (CoreData.gameState == CoreData.GameState.fuelEmpty) {
				CoreData.gameState = CoreData.GameState.returnToGame;
			} else if (CoreData.gameState == CoreData.GameState.pilotDown || CoreData.gameState == CoreData.GameState.criticalAltitude) {
				GameController.Instance.StartCoroutine("showSplashLevelEnd");
			}
			Analytics.Instance.LogEventFinishWatchAd(splashName.ToString(), "rewarded", "refuel");
		}
		
		#endregion
	}
	
}
