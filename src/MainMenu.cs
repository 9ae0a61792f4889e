/*
 * Runs the main menu screen. It shows the currency counts, a grid of hero heads, the selected
 * hero's level, experience and stats, and that hero's animated skeleton. Start shows a loading
 * menu while hero bones load, then refreshes and selects the stored hero. OnEnter repeats that
 * refresh, since OnEnter is the message a Menu sends when it is enabled again. The grid's
 * callbacks draw cells, filter taps and store the chosen hero. OnPreFocus runs each time this
 * screen becomes the front canvas group and reveals unlock progress. Escape offers to quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Holoville.HOTween;
using System.Collections;

public class MainMenu : MonoBehaviour {
		public NumberLabel coinsLabel;
		public NumberLabel diamondsLabel;
		public NumberLabel levelLabel;
		public NumberLabel atkLabel;
		public NumberLabel defLabel;
		public NumberLabel hpLabel;
		public Slider expSlider;
		public Transform bonePos;

		public UIGridWindow herosWindow;

		public GameObject skillsButton;
		public GameObject runeButton;
		public GameObject shopButton;
		public GameObject pvpButton;

		/// <summary>
		/// These three properties read the shared hero manager on each access, so they always
		/// reflect the latest selection.
		/// </summary>
		private int currentHeroIndex { get { return UserData.Instance.heroMgr.currentHeroIndex; } }
		private System.Collections.Generic.List<HeroInfo> heroInfos { get { return UserData.Instance.heroMgr.heroInfos; } }
		private HeroInfo currentHeroInfo { get { return UserData.Instance.heroMgr.currentHeroInfo; } }



		void Awake() {

				// The handlers are attached in Awake so they are in place before Start first
				// refreshes and selects a cell in the grid.
				herosWindow.onUpdate += OnHerosWindowUpdate;
				herosWindow.onTap += OnHerosWindowTap;
				herosWindow.onSelect += OnHerosWindowSelect;

		}

		IEnumerator Start() {
				var loading = Menus.NewMenu("LoadingMenu").SetAnim(MenuAnimType.none,MenuAnimType.scaleOut);
				loading.Show();
				// The hero bones must finish loading before any cell is selected, because
				// selecting spawns the current hero's bone through ResHelper.
				yield return StartCoroutine(ResHelper.LoadHeroBones());
				loading.Back();
				Refresh();
				// Existing selections are cleared first so that only the stored hero's cell ends
				// up marked.
				herosWindow.ClearSelections();
				herosWindow.Select(currentHeroIndex);
				// When AutoRewardReview returns true, a tip reports 100 gems and a coin sound
				// plays.
				if(UserData.Instance.AutoRewardReview()) {
					Tips.Instance.Show(string.Format(Languege.GetString("Get Gems x {0:0}"),100));
					AudioManager.Play("se-gold",1);
				}
				TimeClient.Instance.SyncTime(null, true);
		}

		void OnEnter() {
				Refresh();
				herosWindow.ClearSelections();
				herosWindow.Select(currentHeroIndex);
		}

		public void ReloadData() {
		}

		public void Refresh() {
				ReloadData();

				// The grid size follows the hero list, so a list of four heroes gives four cells.
				herosWindow.volume = heroInfos.Count;
				herosWindow.Refresh();

				diamondsLabel.Number = UserData.Instance.diamond;
				coinsLabel.Number = UserData.Instance.money;

				// Each feature button is visible only while its named feature is unlocked in the
				// user data.
				skillsButton.SetActive(UserData.Instance.CheckFeature("Skill"));
				runeButton.SetActive(UserData.Instance.CheckFeature("Rune"));
				shopButton.SetActive(UserData.Instance.CheckFeature("Shop"));
				pvpButton.SetActive(UserData.Instance.CheckFeature("Pvp"));

		}

		void OnHerosWindowUpdate(Transform trans, int index, UIGridWindow window) {
				// A locked hero uses the head image name with "-disabled" appended; an unlocked
				// hero uses the plain name.
				trans.GetComponent<Image>().sprite = ResHelper.GetSprite(heroInfos[index].unlocked ? heroInfos[index].headImage : heroInfos[index].headImage +"-disabled");
				trans.Find("Checkmark").gameObject.SetActive(window.IsSelected(trans));
		}

		/// <summary>
		/// Tapping a locked hero shows a hint keyed by a 1-based number, so the cell at index 2
		/// shows "unlockHero3", and the selection does not change.
		/// </summary>
		void OnHerosWindowTap(Transform trans, int index, UIGridWindow window) {
				if(heroInfos[index].unlocked) {
						window.Select(trans,index);
				} else {
						Tips.Instance.Show(Languege.GetString("unlockHero"+(index+1)));
				}
		}

		void OnHerosWindowSelect(Transform trans, int index, UIGridWindow window) {
				// The new index is written to the hero manager first, because the redraw below
				// reads currentHeroInfo from it.
				UserData.Instance.heroMgr.UpdateSelectedHero(index,true);
				UpdateSelectedHero();
		}

		void UpdateSelectedHero() {
				levelLabel.Number = currentHeroInfo.level;
				expSlider.value = currentHeroInfo.GetExpProgress();

				atkLabel.Number = currentHeroInfo.atk.IntValue;
				// A stat is green above its initial value, red below it and white when equal; an
				// atk of 12 with an initial value of 10 shows green.
				atkLabel.text.color = currentHeroInfo.atk.IntValue > currentHeroInfo.atk.initial ? Color.green : (currentHeroInfo.atk.IntValue < currentHeroInfo.atk.initial ? Color.red : Color.white);

				defLabel.Number = currentHeroInfo.def.IntValue;
				defLabel.text.color = currentHeroInfo.def.IntValue > currentHeroInfo.def.initial ? Color.green : (currentHeroInfo.def.IntValue < currentHeroInfo.def.initial ? Color.red : Color.white);

				hpLabel.Number = currentHeroInfo.hp.IntValue;
				hpLabel.text.color = currentHeroInfo.hp.IntValue > currentHeroInfo.hp.initial ? Color.green : (currentHeroInfo.hp.IntValue < currentHeroInfo.hp.initial ? Color.red : Color.white);

				UpdateBone();
		}

		void UpdateBone() {
				var bone = ResHelper.SpawnBone(currentHeroInfo.bone);
				// If no bone can be spawned, the previous skeleton stays in place.
				if(bone == null)
						return;
				// The position is reset because DoPlayDungeon moves bonePos away while the run
				// animation plays.
				bonePos.localPosition = Vector3.zero;
				bonePos.gameObject.SetActive(true);
				var oldBone = bonePos.GetComponentInChildren<SmoothMoves.BoneAnimation>();
				// The old bone is despawned only when it is a different object, because SpawnBone
				// may hand back the instance that is already shown.
				if(oldBone != null && oldBone != bone) {
						ResHelper.DespawnBone(oldBone);
				}
				// The parent is set before local position and scale, so these values are measured
				// in bonePos space.
				bone.transform.parent = bonePos;
				bone.transform.localPosition = Vector3.zero;
				bone.transform.localScale = Vector3.one;
				// The idle clip is restarted only when it is not already playing, so the animation
				// does not jump when the same hero is selected again.
				if(!bone.IsPlaying("idle01")) {
						bone.Play("idle01");
				}
		}

		public void ShowButton(GameObject go) {
			go.SetActive(true);
			go.transform.localScale = Vector3.zero;
			// The button grows from zero to full scale over half a second.
			HOTween.To(go.transform,.5f,"localScale",Vector3.one);
		}

		public void OnPreFocus() {
				Refresh();
				UpdateSelectedHero();
				// Only one branch runs per focus. Hero 1 reaching level 3 unlocks hero 2, whose
				// cell is grid item 1. Hero 2 reaching level 5 unlocks hero 3, whose cell is item
				// 2.
				if(UserData.Instance.heroMgr.GetHero(1).level >= 3 && !UserData.Instance.heroMgr.GetHero(2).unlocked) {
						UserData.Instance.heroMgr.UnlockHero(2,false);
						UserData.Instance.UnlockFeature("Hero2",true);
						herosWindow.Refresh();
				    GuideDefines.onFeatureUnlock.Invoke("Hero2", herosWindow.grid.items[1].gameObject);
				} else if(UserData.Instance.heroMgr.GetHero(2).level >= 5 && !UserData.Instance.heroMgr.GetHero(3).unlocked) {
						UserData.Instance.heroMgr.UnlockHero(3,false);
						UserData.Instance.UnlockFeature("Hero3",true);
						herosWindow.Refresh();
				    GuideDefines.onFeatureUnlock.Invoke("Hero3", herosWindow.grid.items[2].gameObject);
				} else {
						// Each button reveal returns at once, so at most one button animates per
						// focus and the rest appear on later focuses.
						if(currentHeroInfo.level>1) {
								UserData.Instance.UnlockFeature("Skill",true);
								if(!skillsButton.activeSelf) {
										ShowButton(skillsButton);
										return;
								}
						}
						// Rune is unlocked as soon as the item manager reports at least one rune
						// item.
						if(!UserData.Instance.CheckFeature("Rune") && UserData.Instance.itemMgr.GetRuneItems().Count >0) {
								UserData.Instance.UnlockFeature("Rune",true);
						}
						if(UserData.Instance.CheckFeature("Rune") && !runeButton.activeSelf) {
								ShowButton(runeButton);
								return;
						}

						// Shop also needs the current hero above level 1. Its reveal also tells
						// the guide system that Shop is unlocked.
						if(currentHeroInfo.level>1) {
								UserData.Instance.UnlockFeature("Shop",true);
								if(!shopButton.activeSelf) {
										ShowButton(shopButton);
								    GuideDefines.onFeatureUnlock.Invoke("Shop", shopButton);
										return;
								}
						}
				}
		}

		public void OnFocus() {
				GuideDefines.pEnterMainMenu.Apply(gameObject);
		}

		public void PlayDungeon() {
				StartCoroutine(DoPlayDungeon());
		}

		IEnumerator DoPlayDungeon() {
				var darkMenu = Menus.NewMenu("DarkMenu");
				darkMenu.Show();
				// The run animation and the slide run at the same time. The final argument makes
				// the 6.4 unit move along x relative to the current position.
				var bone = bonePos.GetComponentInChildren<SmoothMoves.BoneAnimation>();
				if(bone!=null) {
						bone.CrossFade("run01",.1f);
						HOTween.To(bonePos,1f,"position",new Vector3(6.4f,0,0),true);
				}
				// The 1.5 second wait outlasts the one second slide before the levels menu is
				// shown.
				yield return new WaitForSeconds(1.5f);
				var levelsMenu = Menus.NewMenu("LevelsMenu2");

				levelsMenu.Show();
		}

		private void Update() {
				// Escape opens the prompt only while this object's CanvasGroup is the front menu
				// and the ray through screen point (0,0) hits no collider.
				if(Input.GetKeyUp(KeyCode.Escape) && Menus.topGroup == GetComponent<CanvasGroup>() 
						&& !Physics.Raycast(Camera.main.ScreenPointToRay(Vector2.zero))) {

						var dialog = Menus.NewMenu<NormalDialog>();
						dialog.Set(string.Empty,Languege.GetString("Do you want to EXIT?"),Languege.GetString("Yes"),Languege.GetString("No"));
						dialog.onClose += m => {
								// Index 0 is the first button, labelled "Yes", so only that choice
								// quits the application.
								if(dialog.selectedIndex==0) {
										Application.Quit();
								}
						};
						// The animations are set before Show, because showing the dialog starts
						// its show animation.
						dialog.SetAnim(MenuAnimType.moveIn, MenuAnimType.moveOut);
						Menus.Show(dialog);
				}
		}

}
