/*
 * Shows a paged album of every fish from all locations in a fixed set of slots. StartState gathers
 * each location's fish list from the animal loader, moves special fish to the end of each
 * location's list, drops angry animals, resets to the first page and fills the slots through
 * SetPage. Each slot asks the album manager whether its fish is locked; only unlocked slots get a
 * click listener, which opens the single shared ExpandedFishWindow that Awake hands to every slot.
 * The page buttons step the page index and refill the slots, hiding themselves at either end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameUI.States;
using Gameplay.Animals;

namespace GameUI.States
{
	public class AlbumStateBehaviour : StateBehaviour
	{
		[Space(10)]

		public Button returnButton;

		public Button nextPageButton;

		public Button previousPageButton;

		public Animator windowAnimatorToShowOnStart;

		[System.Serializable]
		public class FishContainerInfo
		{
			public Button expandButton;

			public Text fishName;

			public Image image;

			public Image background;

			public GameObject lockedPanel;

			private Gameplay.Animals.AnimalBehaviour fish;

			private AlbumStateBehaviour.ExpandedFishWindow windowToExpand;

			public void SetFish(Gameplay.Animals.AnimalBehaviour fish)
			{
				this.fish = fish;
			}

			public void SetExpandWindow(AlbumStateBehaviour.ExpandedFishWindow window)
			{
				this.windowToExpand = window;
			}

			public void DisableButton()
			{
				this.expandButton.onClick.RemoveAllListeners();
			}

			/// <summary>
			/// Existing listeners are removed first so refilling the same slot on every page change
			/// leaves exactly one listener.
			/// </summary>
			public void EnableButton()
			{
				this.expandButton.onClick.RemoveAllListeners();
				this.expandButton.onClick.AddListener(this.OnClickExpandWindowButton);
			}

			/// <summary>
			/// Forwards the fish last given by SetFish, so SetFish must run before the button is
			/// enabled.
			/// </summary>
			public void OnClickExpandWindowButton()
			{
				this.windowToExpand.SetWindow(this.fish);
			}
		}

		private string previousState;

		/// <summary>
		/// The return button changes to this state name, so callers set it before entering the
		/// album.
		/// </summary>
		public void SetPreviousState(string state)
		{
			previousState = state;
		}

		public Sprite unlockedBackground;

		public Sprite unlockedSpecialBackground;

		public Sprite lockedBackground;

		public FishContainerInfo[] fishContainers;

		private List<AnimalBehaviour> allFishList;

		private int page;

		private int pageCount;

		private void Awake()
		{
			returnButton.onClick.AddListener(OnClickReturnButton);
			nextPageButton.onClick.AddListener(OnClickNextPageButton);
			previousPageButton.onClick.AddListener(OnClickPreviousPageButton);

			// All slots share one expanded window, so only one fish can be shown expanded at a
			// time.
			foreach(FishContainerInfo fishContainer in fishContainers) {
				fishContainer.SetExpandWindow(expandedFishWindow);
			}
		}

		public override void StartState()
		{
			BlackBackgroundControllerBehaviour.get.Show();

			windowAnimatorToShowOnStart.SetTrigger("Show");

			allFishList = new List<AnimalBehaviour>();

			foreach (var locationInfo in Locations.LocationLoaderBehaviour.get.locationsInfo)
			{
				// Each location's fish are reordered before being appended, so special fish sit at
				// the end of their own location's group rather than at the end of the whole album.
				allFishList.AddRange(Sort(AnimalLoaderBehaviour.get.GetFishList(locationInfo.name)));
			}
			allFishList.RemoveAll(x => x is AngryAnimalBehaviour);

			page = 0;

			// Ceiling division: 10 fish in 4 slots gives (10 + 3) / 4 = 3 pages. With no fish it
			// gives 0 pages, and SetPage hides both page buttons.
			pageCount = (allFishList.Count + fishContainers.Length - 1) / fishContainers.Length ;

			expandedFishWindow.HideWindow();
			SetPage();
		}

		public override void UpdateState()
		{
		}

		public override void FinishState()
		{
			BlackBackgroundControllerBehaviour.get.Hide();
		}

		/// <summary>
		/// Fills a new array from both ends: non-special fish go to the front in their original
		/// order, special fish go to the back, so their order is reversed. Example: [A, S1, B, S2]
		/// becomes [A, B, S2, S1].
		/// </summary>
		private AnimalBehaviour[] Sort(AnimalBehaviour[] animals)
		{
			AnimalBehaviour[] result = new AnimalBehaviour[animals.Length];
			int firstPosition = 0;
			int lastPosition = animals.Length-1;

			for(int i = 0; i < animals.Length; i++) {
				if(animals[i].isSpecial) {
					result[lastPosition] = animals[i];
					lastPosition--;
				}
				else {
					result[firstPosition] = animals[i];
					firstPosition++;
				}
			}

			return result;
		}

		private void OnClickReturnButton()
		{
			if (!active)
				return;

			StateMachine.get.ChangeStateTo(previousState);
		}

		private void OnClickNextPageButton()
		{
			if (!active)
				return;

			page++;

			SetPage();
		}

		private void OnClickPreviousPageButton()
		{
			if (!active)
				return;

			page--;

			SetPage();
		}

		private void SetPage()
		{
			// First list index shown on this page; page 2 with 4 slots covers indices 8 to 11.
			int initial = (page) * (fishContainers.Length);

			for(int i = 0; i < fishContainers.Length; i++) {
				FishContainerInfo container = fishContainers [i];

				int index = initial + i;

				// Slots after the last fish are cleared by making the image and background fully
				// transparent and dropping the expand listener. The lockedPanel keeps its previous state.
				if(index >= allFishList.Count) {
					container.fishName.text = string.Empty;
					container.image.color = new Color(1, 1, 1, 0);
					container.background.color = new Color(1, 1, 1, 0);
					container.DisableButton();
					continue;
				}

				AnimalBehaviour fish = allFishList[initial + i];

				SetFishContainer(container, fish);
			}

			// Next is hidden on the last page (page 2 of 3 pages) and reactivated only when it is
			// currently inactive.
			if(page >= pageCount - 1) {
				nextPageButton.gameObject.SetActive(false);
			}
			else if(!nextPageButton.gameObject.activeSelf) {
				nextPageButton.gameObject.SetActive(true);
			}

			// Previous is hidden on the first page and reactivated on any later one.
			if(page <= 0) {
				previousPageButton.gameObject.SetActive(false);
			}
			else if(!previousPageButton.gameObject.activeSelf) {
				previousPageButton.gameObject.SetActive(true);
			}
		}

		private void SetFishContainer(FishContainerInfo container, AnimalBehaviour fish) {
			Gameplay.AlbumManagerBehaviour.FishAlbumState state = Gameplay.AlbumManagerBehaviour.get.GetFishState(fish);

			container.SetFish (fish);
			// Alpha is set back to 1 because SetPage makes empty slots fully transparent.
			container.background.color = new Color (1, 1, 1, 1);
			container.image.color = new Color (1, 1, 1, 1);
			container.image.sprite = fish.icon;

			// A locked fish still shows its icon, but with the locked background, a fixed label
			// and the locked panel, and it gets no click listener.
			if (state == Gameplay.AlbumManagerBehaviour.FishAlbumState.LOCKED)
			{
				container.background.sprite = lockedBackground;
				container.fishName.text = "Locked";
				container.lockedPanel.SetActive (true);
				container.DisableButton ();
			}
			else
			{
				container.fishName.text = fish.fishName;
				container.lockedPanel.SetActive (false);
				container.EnableButton ();

				// Unlocked special fish get their own background sprite.
				container.background.sprite = fish.isSpecial ? unlockedSpecialBackground : unlockedBackground;
			}
		}

		[System.Serializable]
		public class ExpandedFishWindow
		{
			public GameObject window;

			public Animator animator;

			public Button closeButton;

			public Image fishImage;

			public Text fishName;

			public Text locationName;

			public Text specialLocationName;

			public Image background;

			public Sprite expandedBackground;

			public Sprite expandedSpecialBackground;

			/// <summary>
			/// Fills the window for one fish; the location text is looked up from the name text
			/// just written and goes into one of two labels depending on whether the fish is
			/// special.
			/// </summary>
			public void SetWindow(AnimalBehaviour fish)
			{
				window.SetActive(true);
				fishImage.sprite = fish.icon;
				fishName.text = fish.fishName.ToUpper();

				if(!fish.isSpecial) {
					locationName.gameObject.SetActive (true);
					specialLocationName.gameObject.SetActive (false);
					locationName.text = AddSpaces(AnimalLoaderBehaviour.get.GetFishLocation(fishName.text));
				}
				else {
					specialLocationName.gameObject.SetActive (true);
					locationName.gameObject.SetActive (false);
					specialLocationName.text = AddSpaces(AnimalLoaderBehaviour.get.GetFishLocation(fishName.text));
				}

				background.sprite = GetBackground(fish.isSpecial);

				// Each call adds a close listener; HideWindow removes all of them, so a show
				// followed by a hide leaves none behind.
				closeButton.onClick.AddListener(OnClickCloseButtonListener);

				animator.SetTrigger("Show");
			}

			public void HideWindow()
			{
				window.SetActive(false);
				fishImage.sprite = null;
				fishName.text = string.Empty;
				background.sprite = null;
				closeButton.onClick.RemoveAllListeners();
			}

			/// <summary>
			/// Inserts a space before each uppercase letter after the first unless a space already
			/// precedes it, so "RedSea" becomes "Red Sea". Null or empty input gives an empty
			/// string.
			/// </summary>
			private string AddSpaces(string text)
			{
				if(text == null || text == string.Empty)
				{
					return string.Empty;
				}
				var newText = new System.Text.StringBuilder(text.Length * 2);
				newText.Append(text[0]);
				for(int i = 1; i < text.Length; i++)
				{
					if(char.IsUpper(text[i]) && text[i-1] != ' ')
					{
						newText.Append(' ');
					}                
					newText.Append(text[i]);
				}
				return newText.ToString();
			}

			private Sprite GetBackground(bool isSpecial)
			{
				return isSpecial ? expandedSpecialBackground : expandedBackground;
			}

			private void OnClickCloseButtonListener()
			{
				
				HideWindow();
			}
		}

		/// <summary>
		/// Shared by every slot through Awake and hidden again on each StartState.
		/// </summary>
		public ExpandedFishWindow expandedFishWindow;
	}
}
