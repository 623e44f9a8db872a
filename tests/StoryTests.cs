/*
 * Builds the story UI as a tree of game objects and runs xUnit scenario tests against it: dialogue
 * typing and routing, NPC prompts and option menus, notebook discovery and reload, deductions and
 * case files, objectives, cutscenes, rollback of story flags, full-screen portraits and the music
 * mixer. The StoryTests constructor calls StoryScene after the camera, floor and game exist, and
 * StoryScene returns the MenuController that the tests read panes, windows and screens from. Each
 * test spawns conversations through DialogueSpawner objects made by Talk, advances with Step and
 * feeds keys through Scene.Press or Scene.MenuPress. It then asserts on the static state of
 * DialogueHandler, PlayerInput, SaveManager and InvestigationManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Builds what the hub scene and the menu prefab hold for the story tests.
static class StoryScene
{
	/// <summary>
	/// Each text made here also carries a LocalizedText, which the NPC options menu holds as its
	/// nameOfInterest and the notebook highlight holds for its name and description.
	/// </summary>
	public static Text Label(GameObject parent, string name)
	{
		Text t = Scene.UI<Text>(parent, name);
		t.gameObject.AddComponent<LocalizedText>();
		return t;
	}

	// The menu prefab: UI camera, MenuController with menu input, popups, dialogue, notebook and the
	// investigation data.
	public static MenuController Menus()
	{
		// Scene.Menus passes the callback the prefab root and its MenuController. The
		// investigation reader and manager and the achievements manager go on the root, while
		// every screen the tests reach through the controller sits below the controller's own
		// object.
		return Scene.Menus((root, mc) =>
		{
			root.AddComponent<InvestigationXMLReader>();
			root.AddComponent<InvestigationManager>();
			// Achievements are matched by name, and the case-file test expects "Gotcha!" to be
			// unlocked once a case is submitted.
			root.AddComponent<AchievementsManager>().achievements = new[] { new Achievement { name = "Gotcha!" }, new Achievement { name = "Maitre" }, new Achievement { name = "Top Notch Agent" } };
			GameObject mcGo = mc.gameObject;
			mcGo.AddComponent<Canvas>();
			mc.endLevel = Scene.Child(mcGo, "Level End", false).AddComponent<MenuObjectLevelEnd>();
			mc.interactables = Scene.UI<InteractablePopupHolder>(mcGo, "Interactables");
			mc.popups = Scene.Popups(mcGo);
			mc.dialogue = Dialogue(mcGo);
			mc.objectives = Objectives(mcGo);
			mc.notebook = Notebook(mcGo);
			// notebookInteract is the deduction and case window that the tests get back from
			// GetNotebookInteract.
			mc.notebookInteract = Interaction(mcGo);
		});
	}

	/// <summary>
	/// ARadioLineShownAgainKeepsItsRadioLook compares portraits against this same radioMaterial
	/// instance.
	/// </summary>
	static DialogueHandler Dialogue(GameObject mcGo)
	{
		DialogueHandler dh = Scene.UI<DialogueHandler>(mcGo, "Dialogue");
		dh.radioMaterial = new Material { name = "Radio" };
		dh.dFont = new Font();
		dh.dBoldFont = new Font();
		dh.dTimeBetweenLetters = 0.02f;
		dh.forwardSprites = new[] { new Sprite(), new Sprite() };
		dh.skipSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
		// There is one prefab per BoxType, so a spawner's boxType chooses which of the two layouts
		// built by DialogueBox is used.
		dh.dialogueOptions = new[]
		{
			new DialogueHandler.DialoguePrefabs { name = "In Level", type = DialogueHandler.BoxType.InLevel, prefab = DialogueBox("In Level Box", false) },
			new DialogueHandler.DialoguePrefabs { name = "Full Screen", type = DialogueHandler.BoxType.FullScreen, prefab = DialogueBox("Full Screen Box", true) },
		};
		return dh;
	}

	// A dialogue box prefab: box, text, name and forward arrow, with the small portrait or (full
	// screen) the background, the title and the four portrait slots.
	static GameObject DialogueBox(string name, bool fullScreen)
	{
		GameObject box = Engine.MakePrefab(name);
		box.AddComponent<RectTransform>();
		box.AddComponent<Animator>();
		box.AddComponent<DialogueBoxHandler>();
		// Only the full-screen box gets the background, which the full-screen test reads back as
		// parts.backgroundImage and calls TransitionEnded on.
		if (fullScreen)
		{
			GameObject scenery = Scene.UI(box, "Background");
			scenery.AddComponent<Animator>();
			DialogueBackgroundTransitionHandler fade = scenery.AddComponent<DialogueBackgroundTransitionHandler>();
			fade.inView = Scene.UI<Image>(scenery, "In View");
			fade.waiting = Scene.UI<Image>(scenery, "Waiting");
		}
		// Because fullScreen is part of the loop condition, the in-level box gets no slots. The
		// full-screen box gets slots 1 to 4, each with a portraitID equal to the number in its
		// name.
		for (int i = 1; fullScreen && i <= 4; i++)
		{
			GameObject slot = Scene.UI(box, "Character " + i);
			slot.AddComponent<Image>();
			slot.AddComponent<Animator>();
			slot.AddComponent<DialoguePortraitHandler>().portraitID = i;
		}
		Image back = Scene.UI<Image>(box, "Box");
		Scene.UI<Image>(back.gameObject, "Outline");
		Scene.UI<Text>(box, "Text").rectTransform.sizeDelta = new Vector2(600, 100);
		Scene.UI<Text>(box, "Name");
		// Full-screen boxes show a title and in-level boxes a portrait, and the radio test checks
		// the in-level portrait's material.
		if (fullScreen) Scene.UI<Text>(box, "Title");
		else Scene.UI<Image>(Scene.UI(box, "Portrait Holder"), "Portrait");
		Scene.UI<Image>(box, "Forward");
		return box;
	}

	static MenuObjectObjectives Objectives(GameObject mcGo)
	{
		MenuObjectObjectives panel = Scene.UI<MenuObjectObjectives>(mcGo, "Objectives");
		// Each activated objective gets a line built from this prefab. The objective tests read
		// the line's Text child and expect the line to be destroyed once the objective completes.
		panel.objectiveTextPrefab = Engine.MakePrefab("Objective Line");
		panel.objectiveTextPrefab.AddComponent<RectTransform>();
		panel.objectiveTextPrefab.AddComponent<MenuObjectObjectivesText>();
		Scene.UI<Text>(panel.objectiveTextPrefab, "Text");
		return panel;
	}

	// The NPC prompt bubble the popup holder spawns, with the options menu prefab it opens.
	public static NPCSpeechBubble NpcBubble()
	{
		GameObject go = Engine.MakePrefab("NPC Bubble");
		go.AddComponent<RectTransform>();
		go.AddComponent<Animator>();
		NPCSpeechBubble bubble = go.AddComponent<NPCSpeechBubble>();
		Scene.UI<Image>(go, "Prompt");
		bubble.bubbleImage = Scene.UI<Image>(go, "Bubble");
		bubble.speechSprite = new Sprite { name = "speech" };
		bubble.alertSprite = new Sprite { name = "alert" };

		GameObject options = Engine.MakePrefab("NPC Options");
		options.AddComponent<RectTransform>();
		bubble.speechOptionsPrefab = options.AddComponent<NPCSpeechOptions>();
		// After J opens the menu, the NPC test reads "BOSS" from this LocalizedText.
		bubble.speechOptionsPrefab.nameOfInterest = Label(options, "Name").GetComponent<LocalizedText>();
		NPCSpeechOptions menu = bubble.speechOptionsPrefab;
		// names and clicks are paired by index, so both arrays must keep the same length and
		// order: Talk calls TriggerConversation and Exit calls TriggerExit. The tests find these
		// buttons again by name through transform.Find.
		string[] names = { "Talk", "Connect", "Case", "Exit" };
		UnityAction[] clicks = { menu.TriggerConversation, menu.TriggerDeduction, menu.TriggerCase, menu.TriggerExit };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject button = Scene.UI(options, names[i]);
			button.AddComponent<Button>().onClick.AddListener(clicks[i]);
			Label(button, "Label");
		}
		return bubble;
	}

	// A notebook entry button named as the prefab names it ("A_B_<slot>").
	public static T NoteButton<T>(GameObject parent, string name) where T : ExtendedButton
	{
		GameObject b = Scene.UI(parent, name);
		Image image = b.AddComponent<Image>();
		// MenuButton is the selectable that the tests compare with MenuInput's current selection,
		// and its target graphic is the button's own Image.
		b.AddComponent<MenuButton>().targetGraphic = image;
		T button = b.AddComponent<T>();
		Scene.UI<Image>(b, "Frame");
		Image icon = Scene.UI<Image>(b, "Icon");
		Scene.UI<Image>(icon.gameObject, "Icon Frame");
		return button;
	}

	static MenuObjectNotebookPane Pane(GameObject nb, string name, InvestigationType type)
	{
		GameObject p = Scene.UI(nb, name);
		MenuObjectNotebookPane pane = p.AddComponent<MenuObjectNotebookPane>();
		pane.investigationType = type;
		Scene.UI<Text>(p, "Pane Name");
		Scene.UI<Image>(p, "Attention");
		Scene.UI<Image>(p, "Frame BG");
		// Each pane has three entry slots, A_B_1 to A_B_3, and the reload test expects a
		// discovered profile or clue in the first of them.
		for (int i = 1; i <= 3; i++) NoteButton<MenuObjectNotebookObject>(p, "A_B_" + i);
		return pane;
	}

	// The case files pane: one case button holding its three evidence slots.
	static MenuObjectNotebookPane CaseFiles(GameObject nb)
	{
		GameObject p = Scene.UI(nb, "Case Files");
		MenuObjectNotebookCaseFiles pane = p.AddComponent<MenuObjectNotebookCaseFiles>();
		// The case files pane is typed bossProfile and has one entry button, named like the other
		// slots, whose caseName ties it to the Funderdome case.
		pane.investigationType = InvestigationType.bossProfile;
		Scene.UI<Text>(p, "Pane Name");
		Scene.UI<Image>(p, "Attention");
		MenuObjectNotebookCaseFile caseFile = NoteButton<MenuObjectNotebookCaseFile>(p, "A_B_1");
		caseFile.caseName = "Funderdome case";
		for (int i = 1; i <= 3; i++)
		{
			GameObject e = Scene.UI(caseFile.gameObject, "Evidence " + i);
			Image image = e.AddComponent<Image>();
			e.AddComponent<MenuButton>().targetGraphic = image;
			e.AddComponent<MenuObjectNotebookEvidence>();
			Scene.UI<Image>(e, "Evidence Frame");
			Scene.UI<Image>(e, "Clue Icon");
		}
		return pane;
	}

	static MenuObjectNotebook Notebook(GameObject mcGo)
	{
		GameObject nbGo = Scene.UI(mcGo, "Notebook");
		// Unity defers Awake for components added to an inactive object until that object is
		// activated, so the notebook's own setup does not run while the rest of this tree is still
		// being built.
		nbGo.SetActive(false);
		MenuObjectNotebook nb = nbGo.AddComponent<MenuObjectNotebook>();
		nb.menuColors = new[] { MenuColors.ColorIdentifier.Magenta, MenuColors.ColorIdentifier.Orange, MenuColors.ColorIdentifier.Green };
		// The tests depend on this pane order: panes[0] holds profiles such as Boss, panes[1]
		// clues such as Love letter, and panes[2] the case files. SelectNextPane(1) moves from the
		// first pane to the second.
		nb.panes = new[] { Pane(nbGo, "Profiles", InvestigationType.profile), Pane(nbGo, "Clues", InvestigationType.clue), CaseFiles(nbGo) };

		GameObject h = Scene.UI(nbGo, "Highlight");
		h.AddComponent<Image>();
		// The highlight shows the selected entry. With Boss selected, the notebook test expects
		// its Name to read "Boss" and its Description "• Boss 1\n\n".
		nb.highlightObject = h.AddComponent<MenuObjectNotebookHighlighted>();
		Label(h, "Name");
		Label(h, "Description");
		Scene.UI<Image>(Scene.UI<Image>(h, "Portrait").gameObject, "Portrait Frame");
		Scene.UI<Image>(h, "Frame");
		Image handIn = Scene.UI<Image>(h, "HandIn");
		handIn.gameObject.AddComponent<Animator>();
		Scene.UI<Image>(handIn.gameObject, "HandIn Frame");
		Scene.UI<Text>(handIn.gameObject, "HandIn Text");

		nb.bioArea = Scene.UI<MenuObjectNotebookBio>(nbGo, "Bio");
		Scene.Controls(nb, "Select", "Change Pane");
		return nb;
	}

	// One interaction page: its 12 item slots, the person of interest and the highlight texts.
	static GameObject InteractionPage(GameObject parent, string name)
	{
		GameObject page = Scene.UI(parent, name);
		GameObject items = Scene.UI(page, "Items");
		// Each page has twelve item slots, Item_1 to Item_12, and the tests pick a slot by its
		// investigation object through GetButtonFromObject.
		for (int i = 1; i <= 12; i++) NoteButton<MenuObjectNotebookInterObject>(items, "Item_" + i);
		GameObject poi = Scene.UI(page, "PoI");
		poi.AddComponent<Image>();
		Scene.UI<Text>(poi, "PoI Name");
		Scene.UI<Image>(poi, "PoI Frame");
		GameObject highlight = Scene.UI(page, "Highlight");
		Scene.UI<Text>(highlight, "Name");
		Scene.UI<Text>(highlight, "Description");
		return page;
	}

	static MenuObjectNotebookInteraction Interaction(GameObject mcGo)
	{
		GameObject go = Scene.UI(mcGo, "Notebook Interaction");
		MenuObjectNotebookInteraction inter = go.AddComponent<MenuObjectNotebookInteraction>();
		// Two pages are built. The deduction test works on the one StartDeduction makes active and
		// the case test on the one StartCaseFile makes active, each reached through
		// GetCurrentlyActiveWindow.
		inter.interactionWindows = new[] { InteractionPage(go, "Clue Page"), InteractionPage(go, "Case Page") };

		GameObject confirm = Scene.UI(go, "Confirm");
		// The confirm, fail and no-return windows start inactive, and the deduction test expects
		// the fail window to be active right after a wrong confirmation.
		confirm.SetActive(false);
		inter.confirmWindow = confirm.AddComponent<MenuObjectNotebookConfirm>();
		Scene.UI<Image>(Scene.UI<Image>(confirm, "Objective").gameObject, "Objective Frame");
		Scene.UI<Image>(Scene.UI<Image>(confirm, "Profile").gameObject, "Profile Frame");
		Scene.UI<Button>(confirm, "Button");
		Scene.UI<Button>(confirm, "Return");

		GameObject fail = Scene.UI(go, "Fail");
		fail.SetActive(false);
		inter.failedWindow = fail.AddComponent<MenuObjectNotebookFail>();
		Scene.UI<Image>(fail, "Profile");
		Text sentence = Scene.UI<Text>(fail, "Sentence");
		sentence.font = new Font();
		// The deduction test reads "Freya + default" from this fail sentence.
		sentence.rectTransform.sizeDelta = new Vector2(600, 100);
		Scene.UI<Text>(fail, "Name");
		GameObject dismiss = Scene.UI(fail, "Dismiss");
		// The dismiss button's image is the Image on that same object.
		dismiss.AddComponent<Button>().image = dismiss.AddComponent<Image>();

		GameObject noReturn = Scene.UI(go, "No Return");
		noReturn.SetActive(false);
		inter.noReturnWindow = noReturn.AddComponent<MenuObjectNotebookNoReturn>();
		Scene.Controls(inter, "Submit", "Return");
		return inter;
	}
}

public class StoryTests : GameTest
{
	/// <summary>
	/// xUnit creates a new StoryTests for every test, so each test gets its own menu prefab from
	/// the constructor.
	/// </summary>
	readonly MenuController menus;

	public StoryTests()
	{
		// The menus are built after the camera, floor and game, and one Step follows before any
		// test body runs.
		Scene.MainCamera();
		Scene.Floor();
		Scene.Game();
		menus = StoryScene.Menus();
		Step();
	}

	static DialogueSpawner Talk(string conversation)
	{
		// Every conversation comes from the StoryTalk file and starts in the in-level box. Tests
		// change boxType, sentenceID, endOfLevel and similar fields on the returned spawner before
		// calling CallSpawnDialogue.
		return new DialogueSpawner { boxType = DialogueHandler.BoxType.InLevel, XMLName = "StoryTalk", conversationID = conversation, proceedAfterSeconds = -1 };
	}

	/// <summary>
	/// NPC positions in the tests are chosen relative to this player at (0, 1).
	/// </summary>
	static Player Player() { return Scene.Player(new Vector2(0, 1)); }

	// A conversation of the test dialogue file as read, for a line the shipped file doesn't hold.
	static Dialogues Conversation(string id)
	{
		// Array.Find returns null when no conversation has the id, so a wrong id shows up as a
		// NullReferenceException where the caller indexes sentences.
		return System.Array.Find(XMLReader.GetDialogueFile("StoryTalk", true).dialogues, d => d.id == id);
	}

	// An NPC as the hub holds it: the NPC and its condition, talking about the letter once it is found.
	NPC Npc(string name, Vector2 pos)
	{
		// The popup prefab list is replaced on every call, so the bubble from the latest call is
		// the one registered.
		menus.interactables.popupPrefabs = new[] { new InteractablePopupHolder.PopupPrefab { type = InteractablePopupHolder.PopupType.NPC, prefab = StoryScene.NpcBubble() } };
		GameObject go = Scene.Inactive(name, pos);
		NPC npc = go.AddComponent<NPC>();
		npc.NPCName = name;
		npc.prefabType = InteractablePopupHolder.PopupType.NPC;
		// The NPC test places Boss at (1, 0.8), about 1.02 units from the player at (0, 1), and
		// opens its options with J.
		npc.activationDistance = 2;
		npc.defaultDeductionDialogue = Talk("letter");
		NPCBaseCondition condition = go.AddComponent<NPCBaseCondition>();
		// The condition watches the Love letter's unlock variable. State "off" offers only talk,
		// with the greeting. State "on" adds the alert bubble, the show-item option and the
		// farewell as base conversation, which is what the unlock test expects once the letter is
		// found.
		condition.checkVariables = new[] { "unlock:Love letter" };
		condition.npcStateOptions = new[]
		{
			new NPCBaseCondition.NPCStateOptions { id = "off", changeBaseConversation = true, baseConversationSpawner = Talk("greeting"),
				changeInteractOptions = true, interactOptions = new NPC.InteractOptions { talk = true } },
			new NPCBaseCondition.NPCStateOptions { id = "on", alertPopup = true, changeBaseConversation = true, baseConversationSpawner = Talk("farewell"),
				changeInteractOptions = true, interactOptions = new NPC.InteractOptions { talk = true, showItem = true } },
		};
		// The object is activated only after every field is set, and Unity runs Awake and OnEnable
		// of components on an inactive object at this point, so they see the finished setup.
		go.SetActive(true);
		return npc;
	}

	[Fact]
	public void ConversationTypesAdvancesFollowsRoutingAndClosesUnpausingThePlayer()
	{
		Player();
		Step();
		// Spawning pauses the player and sets the met Skip flag at once, before any Step, and the
		// first speaker is Skip Hollister.
		Talk("greeting").CallSpawnDialogue();

		DialogueBoxHandler box = Object.FindObjectOfType<DialogueBoxHandler>();
		DialogueBoxHandler.DialogueBox parts = box.GetDialogueBox();
		Assert.True(DialogueHandler.dialogueInProgress);
		Assert.True(PlayerInput.paused);
		Assert.Equal("Skip Hollister", parts.nameText.text);
		Assert.True(SaveManager.GetBool("met Skip"));

		// Partway through typing, the text already starts "Hi <b>a" and ends in "</b>", so the
		// bold markup stays balanced while letters are added.
		Step(8);
		Assert.StartsWith("Hi <b>a", parts.currentText.text);
		Assert.EndsWith("</b>", parts.currentText.text);
		Step(30);
		Assert.Equal("Hi <b>agent</b>", parts.currentText.text);
		// The forward arrow shows once the line is fully typed.
		Assert.True(parts.forwardArrow.gameObject.activeSelf);

		Scene.Press(KeyCode.LeftControl);
		Step(60);
		Assert.Equal("Have we met?", parts.currentText.text);

		Scene.Press(KeyCode.LeftControl);
		Step(60);
		// Because met Skip was set at spawn, the line after "Have we met?" is "Welcome back.".
		// AFalseIfFallsThroughToTheNextSentenceAndAnEndTagClosesTheBox covers the other branch.
		Assert.Equal("Welcome back.", parts.currentText.text);

		Scene.Press(KeyCode.LeftControl);
		Step(60);
		Assert.Equal("Off you go.", parts.currentText.text);
		// The last line is spoken by Boss.
		Assert.Equal("Boss", parts.nameText.text);

		Scene.Press(KeyCode.LeftControl);
		Step(30);
		Assert.False(DialogueHandler.dialogueInProgress);
		// Unity's == reports a destroyed object as null, so this checks that the box was destroyed
		// when the conversation closed.
		Assert.True(box == null);
		Assert.False(PlayerInput.paused);

		// A second conversation gets a box of its own.
		Talk("farewell").CallSpawnDialogue();
		Step(60);
		Assert.Equal("Never shown.", Object.FindObjectOfType<DialogueBoxHandler>().GetDialogueBox().currentText.text);
	}

	[Fact]
	public void UnlockInDialogueDiscoversTheClueSavesVariablesAndChangesTheNpc()
	{
		Player();
		// Boss is placed 6 units from the player, beyond its activationDistance, yet its bubble
		// has spawned after two steps; the cast and the GetAlert call depend on that.
		NPC boss = Npc("Boss", new Vector2(6, 0.8f));
		Step(2);
		NPCSpeechBubble bubble = (NPCSpeechBubble)boss.GetSpawnedPopup();
		Assert.False(bubble.GetAlert());
		Assert.False(boss.GetInteractOptions().showItem);

		Talk("letter").CallSpawnDialogue();
		// The unlock runs as the conversation is spawned: before any Step, the letter is justFound
		// and its save variable holds 1.
		Assert.Equal(InvestigationState.justFound, InvestigationManager.instance.GetState("Love letter"));
		Assert.Equal(1, SaveManager.GetInt("unlock:Love letter"));
		Step(60);
		Scene.Press(KeyCode.LeftControl);
		// Advancing past the unlock line brings up a clue popup, and the dialogue keeps typing its
		// next line while the popup is open.
		MenuPopUp clue = MenuPopUpHandler.instance.GetActivePopupByType(PopupType.Clue);
		Assert.NotNull(clue);
		Step(60);
		Assert.Equal("Take this letter.", Object.FindObjectOfType<DialogueBoxHandler>().GetDialogueBox().currentText.text);

		clue.DismissPopupFromButton();
		Step(60);
		// After the popup is dismissed, the Boss profile is marked updated and saved as
		// update:Boss:2.
		Assert.Equal(InvestigationState.updated, InvestigationManager.instance.GetState("Boss"));
		Scene.Press(KeyCode.LeftControl);
		Step(30);
		Assert.False(DialogueHandler.dialogueInProgress);

		// LoadFile reads the variables back. The NPC condition has switched to its "on" state: the
		// bubble shows the alert sprite, the show-item option is on and the base conversation is
		// the farewell.
		SaveManager.LoadFile();
		Assert.True(SaveManager.GetBool("unlock:Love letter"));
		Assert.True(SaveManager.GetBool("update:Boss:2"));
		Assert.True(bubble.GetAlert());
		Assert.Same(bubble.alertSprite, bubble.bubbleImage.sprite);
		Assert.True(boss.GetInteractOptions().showItem);
		Assert.Equal("farewell", boss.GetBaseDialogue().conversationID);
	}

	[Fact]
	public void InteractingWithAnNpcOpensItsOptionsExitClosesThemAndTalkStartsItsConversation()
	{
		Player();
		NPC boss = Npc("Boss", new Vector2(1, 0.8f));
		Step(30);
		Assert.Null(boss.GetSpawnOptions());

		Scene.Press(KeyCode.J);
		NPCSpeechOptions options = boss.GetSpawnOptions();
		Assert.NotNull(options);
		// The options menu shows the NPC name and the button labels in capitals, with Talk
		// selected first.
		Assert.Equal("BOSS", options.nameOfInterest.text);
		Button talk = options.transform.Find("Talk").GetComponent<Button>();
		Assert.True(talk.gameObject.activeSelf && talk.interactable);
		Assert.Same(talk, MenuInput.instance.GetCurrentSelectedObject());
		Assert.Equal("TALK", talk.GetComponentInChildren<Text>().text);

		// One press of S moves from Talk straight to Exit while the NPC is in its talk-only state.
		Scene.MenuPress(KeyCode.S);
		Assert.Same(options.transform.Find("Exit").GetComponent<Button>(), MenuInput.instance.GetCurrentSelectedObject());
		// Return on Exit destroys the menu without starting any dialogue and clears
		// NPC.menuInteractableOpen.
		Scene.MenuPress(KeyCode.Return);
		Assert.True(options == null);
		Assert.False(NPC.menuInteractableOpen);
		Assert.False(DialogueHandler.dialogueInProgress);

		Scene.Press(KeyCode.J);
		options = boss.GetSpawnOptions();
		// Return on the preselected Talk closes the menu and starts the base conversation, the
		// greeting, whose first line begins with "Hi".
		Scene.MenuPress(KeyCode.Return);
		Step(10);
		Assert.True(options == null);
		Assert.True(DialogueHandler.dialogueInProgress);
		Assert.StartsWith("Hi", Object.FindObjectOfType<DialogueBoxHandler>().GetDialogueBox().currentText.text);
	}

	static MenuObjectNotebookObject NoteButtonOf(MenuObjectNotebookPane pane, string entry)
	{
		// Destroyed or unassigned slots and slots with no investigation object are skipped, and
		// null is returned when no slot shows the entry.
		foreach (MenuObjectNotebookObject b in pane.noteObjects)
			if (b != null && b.GetInvestigationObj() != null && b.GetInvestigationObj().name == entry) return b;
		return null;
	}

	[Fact]
	public void DiscoveredEntriesShowInTheNotebookAreMarkedFoundWhenViewedAndSurviveAReload()
	{
		foreach (string found in new[] { "Boss", "Love letter", "Funderdome case", "Funderdome anchorite", "Hidden message" })
			InvestigationManager.instance.Discover(found);
		MenuObjectNotebook notebook = menus.GetNotebook();
		notebook.CallInitialize(true);
		Step(2);

		MenuObjectNotebookObject boss = NoteButtonOf(notebook.panes[0], "Boss");
		Assert.True(boss.gameObject.activeInHierarchy && boss.GetMenuButton().interactable);
		Assert.Same(boss.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		// Opening the notebook selects the first profile, and selecting it turns Boss from
		// justFound into found. Love letter, on the clue pane that has not been shown yet, stays
		// justFound.
		Assert.Equal(InvestigationState.found, InvestigationManager.instance.GetState("Boss"));
		Assert.Equal("Boss", notebook.highlightObject.transform.Find("Name").GetComponent<Text>().text);
		Assert.Equal("• Boss 1\n\n", notebook.highlightObject.transform.Find("Description").GetComponent<Text>().text);
		Assert.Equal(InvestigationState.justFound, InvestigationManager.instance.GetState("Love letter"));

		// Showing the clue pane selects Love letter and marks it found the same way.
		notebook.SelectNextPane(1);
		Step(2);
		MenuObjectNotebookObject letter = NoteButtonOf(notebook.panes[1], "Love letter");
		Assert.Same(letter.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		Assert.Equal(InvestigationState.found, InvestigationManager.instance.GetState("Love letter"));
		notebook.CloseNotebook(true);
		// Utilize marks the letter used, and SaveFile writes the state out before the whole menu
		// tree is destroyed.
		InvestigationManager.instance.Utilize("Love letter");
		SaveManager.SaveFile(false);

		// Destroying the root and building a fresh prefab checks that the notebook is rebuilt from
		// the saved investigation state rather than from the old objects.
		Object.Destroy(menus.transform.root.gameObject);
		Step();
		SaveManager.LoadFile();
		MenuObjectNotebook reloaded = StoryScene.Menus().GetNotebook();
		Step();
		Assert.NotSame(notebook, reloaded);
		Assert.Equal(InvestigationState.found, InvestigationManager.instance.GetState("Boss"));
		Assert.Equal(InvestigationState.used, InvestigationManager.instance.GetState("Love letter"));
		// After the reload, each discovered entry sits in the first slot of its pane, and Freya,
		// never discovered in this test, is in no slot. The case is ready to hand in, with its
		// evidence discovered.
		Assert.Same(reloaded.panes[0].noteObjects[0], NoteButtonOf(reloaded.panes[0], "Boss"));
		Assert.Same(reloaded.panes[1].noteObjects[0], NoteButtonOf(reloaded.panes[1], "Love letter"));
		Assert.Null(NoteButtonOf(reloaded.panes[0], "Freya"));
		Assert.True(InvestigationManager.instance.GetCaseReadyToHandIn("Funderdome case"));
	}

	// Looking up a profile that is not in the notebook passes the pane's empty slots and finds nothing.
	[Fact]
	public void LookingUpAnEntryMissingFromItsPaneFindsNothing()
	{
		InvestigationManager.instance.Discover("Boss");
		MenuObjectNotebook notebook = menus.GetNotebook();
		notebook.CallInitialize(true);
		Step(2);
		// Boss fills slot 0 of the profiles pane, and Freya is in no slot, so the lookup returns
		// null.
		Assert.Same(notebook.panes[0].noteObjects[0], notebook.GetObjectFromName("Boss"));
		Assert.Null(notebook.GetObjectFromName("Freya"));
	}

	static ObjectiveManager Objectives(params ObjectiveManager.Objective[] list)
	{
		// The objectives are added while the object is inactive, so ObjectiveManager's Awake and
		// OnEnable see the full list when SetActive runs.
		GameObject go = Scene.Inactive("Objectives");
		ObjectiveManager objectives = go.AddComponent<ObjectiveManager>();
		objectives.objectives.AddRange(list);
		go.SetActive(true);
		return objectives;
	}

	NPC Freya()
	{
		Player();
		NPC freya = Npc("Freya", new Vector2(6, 0.8f));
		// Freya's deduction dialogue is set to farewell, so a right deduction can be recognised by
		// the conversation it starts.
		freya.defaultDeductionDialogue = Talk("farewell");
		Step(2);
		// Discovering these five entries fills the deduction and case pages with items to pick.
		foreach (string found in new[] { "Freya", "Mysterious goo", "Love letter", "Funderdome anchorite", "Hidden message" })
			InvestigationManager.instance.Discover(found);
		return freya;
	}

	[Fact]
	public void AWrongDeductionShowsTheFailTextAndARightOnePlaysItsDialogueAndUsesTheClue()
	{
		NPC freya = Freya();
		MenuObjectNotebookInteraction interact = menus.GetNotebookInteract();

		freya.StartDeduction();
		// Love letter is the wrong item for Freya. Confirming it opens the fail window, whose
		// sentence reads "Freya + default", and the letter stays justFound.
		interact.GetCurrentlyActiveWindow().GetButtonFromObject(InvestigationManager.instance.FindByName("Love letter")).SelectItem();
		interact.confirmWindow.ConfirmSelection();
		Assert.True(interact.failedWindow.gameObject.activeSelf);
		Step(30);
		Assert.Equal("Freya + default", interact.failedWindow.transform.Find("Sentence").GetComponent<Text>().text);
		Assert.Equal(InvestigationState.justFound, InvestigationManager.instance.GetState("Love letter"));
		interact.failedWindow.DismissMessage();

		// After the dismissal, the goo is the right item: it becomes used, the window closes and
		// Freya's deduction dialogue, farewell, starts.
		interact.GetCurrentlyActiveWindow().GetButtonFromObject(InvestigationManager.instance.FindByName("Mysterious goo")).SelectItem();
		interact.confirmWindow.ConfirmSelection();
		Assert.Equal(InvestigationState.used, InvestigationManager.instance.GetState("Mysterious goo"));
		Assert.Null(interact.GetCurrentlyActiveWindow());
		Assert.True(DialogueHandler.dialogueInProgress);
		Assert.Equal("farewell", DialogueHandler.activeHandler.GetInfo().conversationID);
	}

	[Fact]
	public void ACaseWithAllItsEvidenceSubmitsUsingItAndPlayingItsDialogue()
	{
		NPC freya = Freya();
		MenuObjectNotebookInteraction interact = menus.GetNotebookInteract();
		InvestigationManager.instance.Discover("Funderdome case");
		// caseFileDialogue maps the case name to the "letter" conversation, to the objective it
		// completes (Solve) and to the one it starts (Report).
		interact.caseFilesSpawnOptions = Talk("greeting");
		interact.caseFileDialogue = new[] { new CaseFileDialogue { caseFileName = "Funderdome case", conversationID = "letter", completedObjective = "Solve", followupObjective = "Report" } };
		Objectives(new ObjectiveManager.Objective { name = "Solve", type = ObjectiveManager.Objective.ObjectiveType.TriggerActivated, description = "Solve the case" },
			new ObjectiveManager.Objective { name = "Report", type = ObjectiveManager.Objective.ObjectiveType.TriggerActivated, description = "Report back" });
		// ActivateByName returns the objective, and its text line is kept so the test can later
		// check that it was destroyed.
		MenuObjectObjectivesText solveLine = ObjectiveManager.instance.ActivateByName("Solve", true).GetAttachedText();

		freya.StartCaseFile();
		MenuObjectNotebookInterObject caseItem = interact.GetCurrentlyActiveWindow().GetButtonFromObject(InvestigationManager.instance.FindByName("Funderdome case"));
		// The case item is selectable because the case was discovered along with its evidence.
		Assert.True(caseItem.GetMenuButton().interactable);
		caseItem.SelectItem();
		interact.confirmWindow.ConfirmSelection();
		// Submitting the case uses it and its evidence, Hidden message among them, plays "letter"
		// and unlocks Gotcha!. One step later, Solve has completed and Report is active.
		Assert.Equal(InvestigationState.used, InvestigationManager.instance.GetState("Funderdome case"));
		Assert.Equal(InvestigationState.used, InvestigationManager.instance.GetState("Hidden message"));
		Assert.Equal("letter", DialogueHandler.activeHandler.GetInfo().conversationID);
		Assert.True(AchievementsManager.instance.GetAchievementFromName("Gotcha!").GetUnlocked());
		Step();
		Assert.True(solveLine == null);
		Assert.True(ObjectiveManager.instance.FindByName("Report").GetActive());
	}

	[Fact]
	public void AnObjectiveIsShownWhenActivatedAndCompletedWhenItsActionIsPerformed()
	{
		Player();
		// Walk is an ActionPerformed objective that completes when the player performs the Moving
		// action.
		Objectives(new ObjectiveManager.Objective { name = "Walk", type = ObjectiveManager.Objective.ObjectiveType.ActionPerformed, actionToPerform = global::Player.ActionState.Moving, description = "Walk right" });
		Step(30);

		ObjectiveManager.Objective walk = ObjectiveManager.instance.ActivateByName("Walk", true);
		MenuObjectObjectivesText line = walk.GetAttachedText();
		Assert.True(line.gameObject.activeInHierarchy);
		Assert.Equal("Walk right", line.GetComponentInChildren<Text>().text);
		// Activation alone does not complete the objective: it is still active ten steps later.
		Step(10);
		Assert.True(walk.GetActive());

		// Holding D for twenty steps completes the objective, destroys its line and closes the
		// objectives screen.
		Input.SetKey(KeyCode.D, true);
		Step(20);
		Input.SetKey(KeyCode.D, false);
		Assert.True(walk.GetCompleted());
		Assert.False(walk.GetActive());
		Assert.True(line == null);
		Assert.False(menus.GetObjectivesScreen().gameObject.activeSelf);
	}

	[Fact]
	public void ACutsceneMovesTheCameraThroughItsPointsFiresTheirEventsAndReturnsControl()
	{
		Player p = Player();
		Room room = Scene.Room("Room", new Vector2(0, 5), new Vector2(80, 30), 5);
		Camera.main.gameObject.AddComponent<CameraMovement>();
		GameObject bars = Scene.UI(null, "Letterbox");
		bars.AddComponent<CanvasScaler>();
		bars.AddComponent<Letterbox>();
		Scene.UI<Image>(bars, "Up");
		Scene.UI<Image>(bars, "Down");

		GameObject cutGo = Scene.Inactive("Cutscene");
		CutsceneEvent cutscene = cutGo.AddComponent<CutsceneEvent>();
		List<string> fired = new List<string>();
		cutscene.controlPoints = new CutsceneControlPoint[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject pointGo = Scene.Child(cutGo, "Point " + i);
			// The two points sit at (10, 5) and (20, 5) and zoom to 6 and 5. The camera's largest
			// x over the cutscene must reach 20, the second point.
			pointGo.transform.position = new Vector3(10 + 10 * i, 5);
			CutsceneControlPoint point = pointGo.AddComponent<CutsceneControlPoint>();
			point.speed = 0.5f;
			point.zoomValue = 6 - i;
			point.waitAmount = 0.2f;
			string n = pointGo.name;
			// n is copied from pointGo.name so that each listener records its own point's name.
			point.onEnter.AddListener(() => fired.Add("enter " + n));
			point.onExit.AddListener(() => fired.Add("exit " + n));
			cutscene.controlPoints[i] = point;
		}
		cutscene.onExit.AddListener(() => fired.Add("end"));
		cutscene.endTranslationSpeed = 0.5f;
		// The trigger zone fires for the player, and the test later moves the player to (4, 0.8)
		// inside it to start the cutscene.
		GameObject zone = Scene.Box("Cutscene Zone", new Vector2(4, 1), new Vector2(1, 4));
		zone.GetComponent<BoxCollider2D>().isTrigger = true;
		zone.AddComponent<Switch>();
		cutscene.activator = zone.AddComponent<Trigger>();
		cutscene.activator.enabler = Trigger.TriggerEnabler.Player;
		cutGo.SetActive(true);
		Step(10);
		Assert.False(CutsceneEvent.active);

		p.transform.position = new Vector3(4, 0.8f);
		Step(10);
		Assert.True(CutsceneEvent.active);
		Assert.True(PlayerInput.paused);
		float maxX = 0;
		// This loop steps until the cutscene ends, capped at 600 steps, and tracks the camera's
		// largest x.
		for (int i = 0; i < 600 && CutsceneEvent.active; i++)
		{
			Step();
			maxX = Mathf.Max(maxX, Camera.main.transform.position.x);
		}
		Step(20);
		Assert.False(CutsceneEvent.active);
		Assert.Equal(20f, maxX, 2);
		// In the expected event order, the first point fires exit, enter, then exit again, the
		// second point fires only enter, and the cutscene's onExit comes last.
		Assert.Equal(new[] { "exit Point 0", "enter Point 0", "exit Point 0", "enter Point 1", "end" }, fired);
		// After the cutscene, the camera is back near the room's fit point for the player, input
		// is unpaused, and the checkpoint manager has recorded the cutscene under the id from
		// GenerateCutsceneID.
		Assert.True(Vector2.Distance(Camera.main.transform.position, room.FitPoint(p.transform.position)) < 0.5f);
		Assert.False(PlayerInput.paused);
		Assert.True(CheckpointManager.Instance.CheckCutsceneActivation(CheckpointManager.GenerateCutsceneID(cutGo.name, cutGo.transform, cutscene)));
	}

	[Fact]
	public void AFalseIfFallsThroughToTheNextSentenceAndAnEndTagClosesTheBox()
	{
		Player();
		Step();
		DialogueSpawner spawner = Talk("greeting");
		// Starting at sentence "ask" skips the greeting's first line, so met Skip is never set.
		spawner.sentenceID = "ask";
		spawner.CallSpawnDialogue();
		DialogueBoxHandler.DialogueBox parts = DialogueHandler.activeHandler.GetDialogueBox();
		Step(40);
		Assert.Equal("Have we met?", parts.currentText.text);
		Scene.Press(KeyCode.LeftControl);
		Step(40);
		// Because met Skip is false, the conditional next falls through to "Nice to meet you."
		// instead of the "Welcome back." seen in the first test, and that sentence's end tag then
		// closes the box.
		Assert.Equal("Nice to meet you.", parts.currentText.text);
		Scene.Press(KeyCode.LeftControl);
		Step(5);
		Assert.False(DialogueHandler.dialogueInProgress);
		Assert.False(SaveManager.GetBool("met Skip"));

		// A false if on the last line closes the box as well.
		Conversation("farewell").sentences[1].next = "if met Skip true skipped";
		spawner = Talk("farewell");
		spawner.sentenceID = "bye";
		spawner.CallSpawnDialogue();
		Step(40);
		Assert.Equal("Off you go.", DialogueHandler.activeHandler.GetDialogueBox().currentText.text);
		Scene.Press(KeyCode.LeftControl);
		Step(5);
		Assert.False(DialogueHandler.dialogueInProgress);
	}

	[Fact]
	public void FlagsSetPastThePointOfNoReturnRollBackWithTheRiftCaseAndItsEvidence()
	{
		DialogueHandler story = DialogueHandler.instance;
		// tutorialOver is set before the point of no return and secretEnding after it. The
		// dialogue handler reports the later flag, but the save does not hold it yet.
		story.SetDialogueVariable("tutorialOver", true);
		InvestigationManager.instance.Discover("RIFT case");
		InvestigationManager.instance.Discover("Dimensional goo");
		InvestigationManager.instance.Utilize("RIFT case");
		InvestigationManager.instance.Utilize("Dimensional goo");
		SaveManager.Set("pointOfNoReturn", true);
		story.SetDialogueVariable("secretEnding", true);
		Assert.True(story.CheckDialogueVariable("secretEnding"));
		Assert.False(SaveManager.GetBool("secretEnding"));

		// RollBackVariables drops what was set after the point and keeps tutorialOver. It also
		// clears pointOfNoReturn and moves the RIFT case and its evidence from used back to found,
		// and the reloaded save holds no secretEnding!rb.
		story.RollBackVariables();
		Assert.False(story.CheckDialogueVariable("secretEnding"));
		Assert.True(story.CheckDialogueVariable("tutorialOver"));
		Assert.False(SaveManager.GetBool("pointOfNoReturn"));
		Assert.Equal(InvestigationState.found, InvestigationManager.instance.GetState("RIFT case"));
		Assert.Equal(InvestigationState.found, InvestigationManager.instance.GetState("Dimensional goo"));
		SaveManager.LoadFile();
		Assert.False(SaveManager.GetBool("secretEnding!rb"));
	}

	[Fact]
	public void AFullScreenConversationWaitsForItsClipsMovesPortraitsInAndOutAndRestoresTheMixer()
	{
		Player();
		Step();
		// The third sentence gets a fade-out background, which the test later finds as the FadeOut
		// state of the background's Animator.
		Conversation("briefing").sentences[2].background = "fadeOut office";
		DialogueSpawner spawner = Talk("briefing");
		spawner.boxType = DialogueHandler.BoxType.FullScreen;
		spawner.CallSpawnDialogue();
		AudioMixer mixer = GameManager.instance.audioMixer;
		// Opening the full-screen box switches the mixer to the In Dialogue snapshot and plays the
		// briefing music, and closing the box returns the mixer to Default.
		Assert.Equal("In Dialogue", mixer.currentSnapshot.name);
		Assert.Contains("Briefing", MusicManager.GetActiveClip().name);

		DialogueBoxHandler box = DialogueHandler.activeHandler;
		DialogueBoxHandler.DialogueBox parts = box.GetDialogueBox();
		DialoguePortraitHandler[] slots = parts.portraits;
		Step(10);
		Assert.Equal("", parts.currentText.text);
		// Typing waits for the box-opened callback and for the first portrait's transition, and
		// the text stays empty until the test has fired both.
		box.TriggerBoxOpened();
		Step(10);
		Assert.Equal(DialoguePortraitHandler.PortraitState.InTransition, slots[0].GetState());
		Assert.Equal("", parts.currentText.text);
		slots[0].TriggerTransitionFinished();
		Step(40);
		Assert.Equal("Agent, listen.", parts.currentText.text);

		// Each advance moves portraits, so the test completes their transitions itself.
		// Afterwards, slot 1 holds Boss in focus and slot 0 is off focus.
		Scene.Press(KeyCode.LeftControl);
		slots[0].TriggerTransitionFinished();
		slots[1].TriggerTransitionFinished();
		Step(40);
		Assert.Equal("Enough.", parts.currentText.text);
		Assert.Equal(DialoguePortraitHandler.PortraitState.OnScreenOffFocus, slots[0].GetState());
		Assert.Equal(DialoguePortraitHandler.PortraitState.OnScreenInFocus, slots[1].GetState());
		Assert.Equal("Boss", slots[1].GetCharacterName());

		Scene.Press(KeyCode.LeftControl);
		slots[0].TriggerTransitionFinished();
		slots[1].TriggerTransitionFinished();
		Step(10);
		// During the fade-out, the text stays empty until TransitionEnded is called on the
		// background.
		Assert.Equal("", parts.currentText.text);
		Assert.True(parts.backgroundImage.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeOut"));
		parts.backgroundImage.TransitionEnded();
		Step(40);
		Assert.Equal("Fine.", parts.currentText.text);
		Assert.Equal(DialoguePortraitHandler.PortraitState.OnScreenInFocus, slots[0].GetState());

		Scene.Press(KeyCode.LeftControl);
		Step(20);
		// Closing sends every portrait off screen, ends the dialogue, restores the Default
		// snapshot and unpauses the player.
		Assert.All(slots, s => Assert.Equal(DialoguePortraitHandler.PortraitState.OffScreen, s.GetState()));
		Assert.False(DialogueHandler.dialogueInProgress);
		Assert.Equal("Default", mixer.currentSnapshot.name);
		Assert.False(PlayerInput.paused);
	}

	[Fact]
	public void AnEndOfLevelConversationClosesOnceAndLeavesForItsLocation()
	{
		Player();
		Step();
		Switch after = new GameObject("Door").AddComponent<Switch>();
		int flips = 0;
		after.onTurnOn.AddListener(() => flips++);
		after.onTurnOff.AddListener(() => flips++);
		DialogueSpawner spawner = Talk("outro");
		spawner.boxType = DialogueHandler.BoxType.FullScreen;
		// Both switch listeners add to flips, so flips equal to 1 shows the Door switch changed
		// exactly once after the dialogue.
		spawner.endOfLevel = true;
		spawner.endOfLevelLocation = "HubWorld";
		spawner.activateAfterDialogue = after;
		spawner.CallSpawnDialogue();
		DialogueBoxHandler box = DialogueHandler.activeHandler;
		DialoguePortraitHandler slot = box.GetDialogueBox().portraits[0];
		box.TriggerBoxOpened();
		Step(2);
		slot.TriggerTransitionFinished();
		Step(40);
		Scene.Press(KeyCode.LeftControl);
		slot.TriggerTransitionFinished();
		Step(10);

		Assert.False(DialogueHandler.dialogueInProgress);
		// Closing an end-of-level conversation starts the level transition.
		Assert.True(LevelTransition.transitionActive);
		Assert.Equal(1, flips);
		Assert.True(after.isActive);
	}

	[Fact]
	public void AnInLevelEndOfLevelConversationIsNotPlayedAgainWhileTheLevelIsLeft()
	{
		Player();
		Step();
		DialogueSpawner spawner = Talk("outro");
		spawner.endOfLevel = true;
		// Without FullScreen, this conversation uses the in-level box. After it closes, the level
		// transition is running and the text stays empty, so the conversation does not begin again
		// while the level is left.
		spawner.CallSpawnDialogue();
		DialogueBoxHandler.DialogueBox parts = DialogueHandler.activeHandler.GetDialogueBox();
		Step(40);
		Scene.Press(KeyCode.LeftControl);
		Step(40);
		Assert.True(LevelTransition.transitionActive);
		Assert.False(DialogueHandler.dialogueInProgress);
		Assert.Equal("", parts.currentText.text);
	}

	[Fact]
	public void SkippingAReplayedConversationAppliesItsLastMusicAndItsUnlocksThenCloses()
	{
		Player();
		LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
		level.levelName = "swamp";
		// The swamp level is marked complete, so the debrief counts as a replayed conversation
		// that Escape can skip.
		SaveManager.Set("LevelComplete swamp", true);
		Step();
		DialogueSpawner spawner = Talk("debrief");
		spawner.boxType = DialogueHandler.BoxType.FullScreen;
		spawner.CallSpawnDialogue();
		DialogueBoxHandler box = DialogueHandler.activeHandler;
		box.TriggerBoxOpened();
		Step(2);
		box.GetDialogueBox().portraits[0].TriggerTransitionFinished();
		Step(5);

		// The first Escape leaves the dialogue running. The second, followed by the portrait's
		// transition, closes it.
		Scene.Press(KeyCode.Escape);
		Assert.True(DialogueHandler.dialogueInProgress);
		Scene.Press(KeyCode.Escape);
		box.GetDialogueBox().portraits[0].TriggerTransitionFinished();
		Step(5);
		Assert.False(DialogueHandler.dialogueInProgress);
		// Skipping still applies the conversation's last music and its unlocks: the outro plays,
		// the letter is justFound and Boss's first description is unlocked, while debriefed stays
		// unset.
		Assert.Contains("Outro", MusicManager.GetActiveClip().name);
		Assert.Equal(InvestigationState.justFound, InvestigationManager.instance.GetState("Love letter"));
		Assert.True(InvestigationManager.instance.CheckDescriptionProgress("Boss", 1));
		Assert.False(SaveManager.GetBool("debriefed"));
	}

	[Fact]
	public void ARadioLineShownAgainKeepsItsRadioLook()
	{
		Player();
		Step();
		Talk("call").CallSpawnDialogue();
		DialogueBoxHandler.DialogueBox parts = DialogueHandler.activeHandler.GetDialogueBox();
		Material radio = DialogueHandler.instance.radioMaterial;
		// The call opens on the radio material. Every "Agent, come in." line, the repeat included,
		// uses it, and the other two lines don't.
		Assert.Same(radio, parts.portrait.material);
		foreach (string line in new[] { "Agent, come in.", "Static...", "Agent, come in.", "Never mind." })
		{
			Step(40);
			Assert.Equal(line, parts.currentText.text);
			Assert.Equal(line == "Agent, come in.", parts.portrait.material == radio);
			Scene.Press(KeyCode.LeftControl);
		}
		Step(5);
		Assert.False(DialogueHandler.dialogueInProgress);
	}

	[Fact]
	public void AConversationWithStartersOpensOnItsPortraitsAndTypesItsFirstLine()
	{
		Player();
		Step();
		DialogueSpawner spawner = Talk("meeting");
		spawner.boxType = DialogueHandler.BoxType.FullScreen;
		spawner.CallSpawnDialogue();
		DialogueBoxHandler box = DialogueHandler.activeHandler;
		DialoguePortraitHandler[] slots = box.GetDialogueBox().portraits;
		box.TriggerBoxOpened();
		Step(2);
		// Boss is in slot 1 as soon as the box opens. After both starter transitions, the first
		// line is "Welcome." with slot 0 in focus and slot 1 off focus.
		Assert.Equal("Boss", slots[1].GetCharacterName());
		slots[0].TriggerTransitionFinished();
		slots[1].TriggerTransitionFinished();
		Step(40);

		Assert.Equal("Welcome.", box.GetDialogueBox().currentText.text);
		slots[1].TriggerTransitionFinished();
		Assert.Equal(DialoguePortraitHandler.PortraitState.OnScreenInFocus, slots[0].GetState());
		Assert.Equal(DialoguePortraitHandler.PortraitState.OnScreenOffFocus, slots[1].GetState());
	}
}
