using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Builds what the hub scene and the menu prefab hold for the story tests.
static class StoryScene
{
	public static GameObject UI(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<RectTransform>();
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static T UI<T>(GameObject parent, string name) where T : Component { return UI(parent, name).AddComponent<T>(); }

	public static Text Label(GameObject parent, string name)
	{
		Text t = UI<Text>(parent, name);
		t.gameObject.AddComponent<LocalizedText>();
		return t;
	}

	// Inspector wiring of a serialized field that is not public.
	public static void Wire(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new ArgumentException(field);
	}

	public static GameManager GameManager()
	{
		GameObject go = new GameObject("GameManager");
		go.SetActive(false);
		GameManager gm = go.AddComponent<GameManager>();
		gm.audioMixer = new AudioMixer { name = "Main" };
		gm.audioMixer.AddGroup("Music");
		gm.audioMixer.AddSnapshot("Default");
		gm.audioMixer.AddSnapshot("In Dialogue");
		gm.levelTransition = Engine.MakePrefab("LevelTransition");
		gm.levelTransition.AddComponent<Animator>();
		gm.levelTransition.AddComponent<LevelTransition>();
		UI<Slider>(gm.levelTransition, "LoadingBar");
		GameObject effects = UI(gm.levelTransition, "PostProcessing");
		effects.AddComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
		effects.SetActive(false);
		go.SetActive(true);
		return gm;
	}

	static MenuColors[] Colors()
	{
		var colors = new System.Collections.Generic.List<MenuColors>();
		foreach (MenuColors.ColorIdentifier id in Enum.GetValues(typeof(MenuColors.ColorIdentifier)))
			colors.Add(new MenuColors { id = id, useColor = true, outlineColor = Color.white, backgroundColor = Color.black });
		foreach (World w in Enum.GetValues(typeof(World)))
			colors.Add(new MenuColors { worldId = w, outlineColor = Color.white, backgroundColor = Color.black });
		return colors.ToArray();
	}

	// The menu prefab: UI camera, MenuController with menu input, popups, dialogue, notebook and the
	// investigation data.
	public static MenuController Menus()
	{
		GameObject root = new GameObject("Menu Camera");
		root.SetActive(false);
		root.AddComponent<Camera>();
		root.AddComponent<InvestigationXMLReader>();
		root.AddComponent<InvestigationManager>();
		root.AddComponent<AchievementsManager>().achievements = new[] { new Achievement { name = "Gotcha!" }, new Achievement { name = "Maitre" }, new Achievement { name = "Top Notch Agent" } };
		GameObject mcGo = UI(root, "MenuController");
		mcGo.AddComponent<Canvas>();
		MenuController mc = mcGo.AddComponent<MenuController>();
		mc.menuColors = Colors();

		GameObject input = UI(mcGo, "EventSystem");
		input.AddComponent<EventSystem>();
		input.AddComponent<EffectTrigger>();
		input.AddComponent<MenuInput>();

		mc.selector = UI<Image>(mcGo, "Selector").gameObject.AddComponent<MenuSelector>();
		UI<Image>(mc.selector.gameObject, "Selector Frame");
		mc.pauseMenu = Hidden<MenuObjectPause>(mcGo, "Pause");
		mc.startLevel = Hidden<MenuObjectStartLevel>(mcGo, "Level Start");
		mc.endLevel = Hidden<MenuObjectLevelEnd>(mcGo, "Level End");
		mc.interactables = UI<InteractablePopupHolder>(mcGo, "Interactables");
		mc.popups = PopUps(mcGo);
		mc.dialogue = Dialogue(mcGo);
		mc.objectives = Objectives(mcGo);
		mc.notebook = Notebook(mcGo);
		mc.notebookInteract = Interaction(mcGo);
		root.SetActive(true);
		return mc;
	}

	static T Hidden<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = UI(parent, name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	static MenuPopUpHandler PopUps(GameObject mcGo)
	{
		MenuPopUpHandler handler = UI<MenuPopUpHandler>(mcGo, "PopUps");
		handler.overlayParent = UI(mcGo, "Overlay");
		handler.popUpPositionFullScreen.AddRange(new[] { new Vector3(0, -500), Vector3.zero, new Vector3(0, 500) });
		handler.popUpPositionSmall.AddRange(new[] { new Vector3(500, 0), Vector3.zero });
		foreach (string name in new[] { "Clue", "Notebook Notice", "Upgradium", "Arcade", "Monster Closet", "Achievement" })
			handler.popupPrefabs.Add(PopUp(name));
		return handler;
	}

	static GameObject PopUp(string name)
	{
		GameObject pop = Engine.MakePrefab(name);
		pop.AddComponent<RectTransform>();
		pop.AddComponent<MenuPopUp>();
		Label(pop, "Name");
		Label(pop, "Description");
		UI<Image>(pop, "Main Image");
		UI<Image>(pop, "Icon");
		GameObject dismiss = UI(pop, "Dismiss");
		dismiss.AddComponent<Button>().image = dismiss.AddComponent<Image>();
		return pop;
	}

	static DialogueHandler Dialogue(GameObject mcGo)
	{
		DialogueHandler dh = UI<DialogueHandler>(mcGo, "Dialogue");
		dh.radioMaterial = new Material { name = "Radio" };
		dh.dFont = new Font();
		dh.dBoldFont = new Font();
		dh.dTimeBetweenLetters = 0.02f;
		dh.forwardSprites = new[] { new Sprite(), new Sprite() };
		dh.skipSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
		dh.dialogueOptions = new[]
		{
			new DialogueHandler.DialoguePrefabs { name = "In Level", type = DialogueHandler.BoxType.InLevel, prefab = InLevelBox() },
			new DialogueHandler.DialoguePrefabs { name = "Full Screen", type = DialogueHandler.BoxType.FullScreen, prefab = FullScreenBox() },
		};
		return dh;
	}

	// The in-level box prefab: box and text areas, the small portrait and the forward arrow.
	static GameObject InLevelBox()
	{
		GameObject box = Engine.MakePrefab("In Level Box");
		box.AddComponent<RectTransform>();
		box.AddComponent<Animator>();
		box.AddComponent<DialogueBoxHandler>();
		Image back = UI<Image>(box, "Box");
		UI<Image>(back.gameObject, "Outline");
		UI<Text>(box, "Text").rectTransform.sizeDelta = new Vector2(600, 100);
		UI<Text>(box, "Name");
		UI<Image>(UI(box, "Portrait Holder"), "Portrait");
		UI<Image>(box, "Forward");
		return box;
	}

	// The full-screen box prefab: box, name, title and text, and the four portrait slots.
	static GameObject FullScreenBox()
	{
		GameObject box = Engine.MakePrefab("Full Screen Box");
		box.AddComponent<RectTransform>();
		box.AddComponent<Animator>();
		box.AddComponent<DialogueBoxHandler>();
		for (int i = 1; i <= 4; i++)
		{
			GameObject slot = UI(box, "Character " + i);
			slot.AddComponent<Image>();
			slot.AddComponent<Animator>();
			slot.AddComponent<DialoguePortraitHandler>().portraitID = i;
		}
		Image back = UI<Image>(box, "Box");
		UI<Image>(back.gameObject, "Outline");
		UI<Text>(box, "Text").rectTransform.sizeDelta = new Vector2(600, 100);
		UI<Text>(box, "Name");
		UI<Text>(box, "Title");
		UI<Image>(box, "Forward");
		return box;
	}

	static MenuObjectObjectives Objectives(GameObject mcGo)
	{
		MenuObjectObjectives panel = UI<MenuObjectObjectives>(mcGo, "Objectives");
		panel.objectiveTextPrefab = Engine.MakePrefab("Objective Line");
		panel.objectiveTextPrefab.AddComponent<RectTransform>();
		panel.objectiveTextPrefab.AddComponent<MenuObjectObjectivesText>();
		UI<Text>(panel.objectiveTextPrefab, "Text");
		return panel;
	}

	// The NPC prompt bubble the popup holder spawns, with the options menu prefab it opens.
	public static NPCSpeechBubble NpcBubble()
	{
		GameObject go = Engine.MakePrefab("NPC Bubble");
		go.AddComponent<RectTransform>();
		go.AddComponent<Animator>();
		NPCSpeechBubble bubble = go.AddComponent<NPCSpeechBubble>();
		UI<Image>(go, "Prompt");
		bubble.bubbleImage = UI<Image>(go, "Bubble");
		bubble.speechSprite = new Sprite { name = "speech" };
		bubble.alertSprite = new Sprite { name = "alert" };

		GameObject options = Engine.MakePrefab("NPC Options");
		options.AddComponent<RectTransform>();
		bubble.speechOptionsPrefab = options.AddComponent<NPCSpeechOptions>();
		bubble.speechOptionsPrefab.nameOfInterest = Label(options, "Name").GetComponent<LocalizedText>();
		foreach (string b in new[] { "Talk", "Connect", "Case", "Exit" })
		{
			GameObject button = UI(options, b);
			button.AddComponent<Button>();
			Label(button, "Label");
		}
		return bubble;
	}

	static MenuObject.ControlsDisplay Controls(GameObject parent, string name)
	{
		GameObject go = UI(parent, name);
		return new MenuObject.ControlsDisplay
		{
			name = name, gameObject = go,
			icons = new[] { UI<Image>(go, "Icon") }, sprites = new[] { new Sprite(), new Sprite() },
			labels = new[] { UI<Text>(go, "Label A"), UI<Text>(go, "Label B") }
		};
	}

	// A notebook entry button named as the prefab names it ("A_B_<slot>").
	public static T NoteButton<T>(GameObject parent, string name) where T : ExtendedButton
	{
		GameObject b = UI(parent, name);
		Image image = b.AddComponent<Image>();
		b.AddComponent<MenuButton>().targetGraphic = image;
		T button = b.AddComponent<T>();
		UI<Image>(b, "Frame");
		Image icon = UI<Image>(b, "Icon");
		UI<Image>(icon.gameObject, "Icon Frame");
		return button;
	}

	static MenuObjectNotebookPane Pane(GameObject nb, string name, InvestigationType type)
	{
		GameObject p = UI(nb, name);
		MenuObjectNotebookPane pane = p.AddComponent<MenuObjectNotebookPane>();
		pane.investigationType = type;
		UI<Text>(p, "Pane Name");
		UI<Image>(p, "Attention");
		UI<Image>(p, "Frame BG");
		for (int i = 1; i <= 3; i++) NoteButton<MenuObjectNotebookObject>(p, "A_B_" + i);
		return pane;
	}

	static MenuObjectNotebook Notebook(GameObject mcGo)
	{
		GameObject nbGo = UI(mcGo, "Notebook");
		nbGo.SetActive(false);
		MenuObjectNotebook nb = nbGo.AddComponent<MenuObjectNotebook>();
		nb.menuColors = new[] { MenuColors.ColorIdentifier.Magenta, MenuColors.ColorIdentifier.Orange };
		nb.panes = new[] { Pane(nbGo, "Profiles", InvestigationType.profile), Pane(nbGo, "Clues", InvestigationType.clue) };

		GameObject h = UI(nbGo, "Highlight");
		h.AddComponent<Image>();
		nb.highlightObject = h.AddComponent<MenuObjectNotebookHighlighted>();
		Label(h, "Name");
		Label(h, "Description");
		UI<Image>(UI<Image>(h, "Portrait").gameObject, "Portrait Frame");
		UI<Image>(h, "Frame");
		Image handIn = UI<Image>(h, "HandIn");
		handIn.gameObject.AddComponent<Animator>();
		UI<Image>(handIn.gameObject, "HandIn Frame");
		UI<Text>(handIn.gameObject, "HandIn Text");

		nb.bioArea = UI<MenuObjectNotebookBio>(nbGo, "Bio");
		Wire(nb, "controls", new[] { Controls(nbGo, "Select"), Controls(nbGo, "Change Pane") });
		return nb;
	}

	// One interaction page: its 12 item slots, the person of interest and the highlight texts.
	static GameObject InteractionPage(GameObject parent, string name)
	{
		GameObject page = UI(parent, name);
		GameObject items = UI(page, "Items");
		for (int i = 1; i <= 12; i++) NoteButton<MenuObjectNotebookInterObject>(items, "Item_" + i);
		GameObject poi = UI(page, "PoI");
		poi.AddComponent<Image>();
		UI<Text>(poi, "PoI Name");
		UI<Image>(poi, "PoI Frame");
		GameObject highlight = UI(page, "Highlight");
		UI<Text>(highlight, "Name");
		UI<Text>(highlight, "Description");
		return page;
	}

	static MenuObjectNotebookInteraction Interaction(GameObject mcGo)
	{
		GameObject go = UI(mcGo, "Notebook Interaction");
		MenuObjectNotebookInteraction inter = go.AddComponent<MenuObjectNotebookInteraction>();
		inter.interactionWindows = new[] { InteractionPage(go, "Clue Page"), InteractionPage(go, "Case Page") };

		GameObject confirm = UI(go, "Confirm");
		confirm.SetActive(false);
		inter.confirmWindow = confirm.AddComponent<MenuObjectNotebookConfirm>();
		UI<Image>(UI<Image>(confirm, "Objective").gameObject, "Objective Frame");
		UI<Image>(UI<Image>(confirm, "Profile").gameObject, "Profile Frame");
		UI<Button>(confirm, "Button");
		UI<Button>(confirm, "Return");

		GameObject fail = UI(go, "Fail");
		fail.SetActive(false);
		inter.failedWindow = fail.AddComponent<MenuObjectNotebookFail>();
		UI<Image>(fail, "Profile");
		Text sentence = UI<Text>(fail, "Sentence");
		sentence.font = new Font();
		sentence.rectTransform.sizeDelta = new Vector2(600, 100);
		UI<Text>(fail, "Name");
		GameObject dismiss = UI(fail, "Dismiss");
		dismiss.AddComponent<Button>().image = dismiss.AddComponent<Image>();

		GameObject noReturn = UI(go, "No Return");
		noReturn.SetActive(false);
		inter.noReturnWindow = noReturn.AddComponent<MenuObjectNotebookNoReturn>();
		Wire(inter, "controls", new[] { Controls(go, "Submit"), Controls(go, "Return") });
		return inter;
	}
}

public class StoryTests : GameTest
{
	readonly MenuController menus;

	public StoryTests()
	{
		EnemyScene.MainCamera();
		EnemyScene.Floor();
		StoryScene.GameManager();
		menus = StoryScene.Menus();
		Step();
	}

	static DialogueSpawner Talk(string conversation)
	{
		return new DialogueSpawner { boxType = DialogueHandler.BoxType.InLevel, XMLName = "StoryTalk", conversationID = conversation, proceedAfterSeconds = -1 };
	}

	// The player as its prefab holds it, with the effect trigger its landing plays on.
	static Player Player()
	{
		Player p = EnemyScene.Player(new Vector2(0, 1));
		p.effectTrigger = p.gameObject.AddComponent<EffectTrigger>();
		return p;
	}

	// An NPC as the hub holds it: the NPC and its condition, talking about the letter once it is found.
	NPC Npc(string name, Vector2 pos)
	{
		menus.interactables.popupPrefabs = new[] { new InteractablePopupHolder.PopupPrefab { type = InteractablePopupHolder.PopupType.NPC, prefab = StoryScene.NpcBubble() } };
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = pos;
		NPC npc = go.AddComponent<NPC>();
		npc.NPCName = name;
		npc.prefabType = InteractablePopupHolder.PopupType.NPC;
		npc.activationDistance = 2;
		npc.defaultDeductionDialogue = Talk("letter");
		NPCBaseCondition condition = go.AddComponent<NPCBaseCondition>();
		condition.checkVariables = new[] { "unlock:Love letter" };
		condition.npcStateOptions = new[]
		{
			new NPCBaseCondition.NPCStateOptions { id = "off", changeBaseConversation = true, baseConversationSpawner = Talk("greeting"),
				changeInteractOptions = true, interactOptions = new NPC.InteractOptions { talk = true } },
			new NPCBaseCondition.NPCStateOptions { id = "on", alertPopup = true, changeBaseConversation = true, baseConversationSpawner = Talk("farewell"),
				changeInteractOptions = true, interactOptions = new NPC.InteractOptions { talk = true, showItem = true } },
		};
		go.SetActive(true);
		return npc;
	}

	static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		Engine.Step();
		Input.SetKey(key, false);
		Engine.Step();
	}

	[Fact]
	public void ConversationTypesAdvancesFollowsRoutingAndClosesUnpausingThePlayer()
	{
		Player();
		Step();
		Talk("greeting").CallSpawnDialogue();

		DialogueBoxHandler box = Object.FindObjectOfType<DialogueBoxHandler>();
		DialogueBoxHandler.DialogueBox parts = box.GetDialogueBox();
		Assert.True(DialogueHandler.dialogueInProgress);
		Assert.True(PlayerInput.paused);
		Assert.Equal("Skip Hollister", parts.nameText.text);
		Assert.True(SaveManager.GetBool("met Skip"));

		Step(8);
		Assert.StartsWith("Hi <b>a", parts.currentText.text);
		Assert.EndsWith("</b>", parts.currentText.text);
		Step(30);
		Assert.Equal("Hi <b>agent</b>", parts.currentText.text);
		Assert.True(parts.forwardArrow.gameObject.activeSelf);

		Press(KeyCode.LeftControl);
		Step(60);
		Assert.Equal("Have we met?", parts.currentText.text);

		Press(KeyCode.LeftControl);
		Step(60);
		Assert.Equal("Welcome back.", parts.currentText.text);

		Press(KeyCode.LeftControl);
		Step(60);
		Assert.Equal("Off you go.", parts.currentText.text);
		Assert.Equal("Boss", parts.nameText.text);

		Press(KeyCode.LeftControl);
		Step(30);
		Assert.False(DialogueHandler.dialogueInProgress);
		Assert.True(box == null);
		Assert.False(PlayerInput.paused);
	}

	[Fact]
	public void UnlockInDialogueDiscoversTheClueSavesVariablesAndChangesTheNpc()
	{
		Player();
		NPC boss = Npc("Boss", new Vector2(6, 0.8f));
		Step(2);
		NPCSpeechBubble bubble = (NPCSpeechBubble)boss.GetSpawnedPopup();
		Assert.False(bubble.GetAlert());
		Assert.False(boss.GetInteractOptions().showItem);

		Talk("letter").CallSpawnDialogue();
		Assert.Equal(InvestigationState.justFound, InvestigationManager.instance.GetState("Love letter"));
		Assert.Equal(1, SaveManager.GetInt("unlock:Love letter"));
		Step(60);
		Press(KeyCode.LeftControl);
		MenuPopUp clue = MenuPopUpHandler.instance.GetActivePopupByType(PopupType.Clue);
		Assert.NotNull(clue);
		Step(60);
		Assert.Equal("Take this letter.", Object.FindObjectOfType<DialogueBoxHandler>().GetDialogueBox().currentText.text);

		clue.DismissPopupFromButton();
		Step(60);
		Assert.Equal(InvestigationState.updated, InvestigationManager.instance.GetState("Boss"));
		Press(KeyCode.LeftControl);
		Step(30);
		Assert.False(DialogueHandler.dialogueInProgress);

		SaveManager.LoadFile();
		Assert.True(SaveManager.GetBool("unlock:Love letter"));
		Assert.True(SaveManager.GetBool("update:Boss:2"));
		Assert.True(bubble.GetAlert());
		Assert.Same(bubble.alertSprite, bubble.bubbleImage.sprite);
		Assert.True(boss.GetInteractOptions().showItem);
		Assert.Equal("farewell", boss.GetBaseDialogue().conversationID);
	}

	[Fact]
	public void InteractingWithAnNpcOpensItsOptionsAndTalkStartsItsConversation()
	{
		Player();
		NPC boss = Npc("Boss", new Vector2(1, 0.8f));
		Step(30);
		Assert.Null(boss.GetSpawnOptions());

		Press(KeyCode.J);
		NPCSpeechOptions options = boss.GetSpawnOptions();
		Assert.NotNull(options);
		Assert.Equal("BOSS", options.nameOfInterest.text);
		Button talk = options.transform.Find("Talk").GetComponent<Button>();
		Assert.True(talk.gameObject.activeSelf && talk.interactable);
		Assert.Same(talk, MenuInput.instance.GetCurrentSelectedObject());
		Assert.Equal("TALK", talk.GetComponentInChildren<Text>().text);

		options.TriggerConversation();
		Step(10);
		Assert.True(options == null);
		Assert.True(DialogueHandler.dialogueInProgress);
		Assert.StartsWith("Hi", Object.FindObjectOfType<DialogueBoxHandler>().GetDialogueBox().currentText.text);
	}

	static MenuObjectNotebookObject NoteButtonOf(MenuObjectNotebookPane pane, string entry)
	{
		foreach (MenuObjectNotebookObject b in pane.noteObjects)
			if (b != null && b.GetInvestigationObj() != null && b.GetInvestigationObj().name == entry) return b;
		return null;
	}

	[Fact]
	public void DiscoveredEntriesShowInTheNotebookAreMarkedFoundWhenViewedAndSurviveAReload()
	{
		InvestigationManager.instance.Discover("Boss");
		InvestigationManager.instance.Discover("Love letter");
		MenuObjectNotebook notebook = menus.GetNotebook();
		notebook.CallInitialize(true);
		Step(2);

		MenuObjectNotebookObject boss = NoteButtonOf(notebook.panes[0], "Boss");
		Assert.True(boss.gameObject.activeInHierarchy && boss.GetMenuButton().interactable);
		Assert.Same(boss.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		Assert.Equal(InvestigationState.found, InvestigationManager.instance.GetState("Boss"));
		Assert.Equal("Boss", notebook.highlightObject.transform.Find("Name").GetComponent<Text>().text);
		Assert.Equal("• Boss 1\n\n", notebook.highlightObject.transform.Find("Description").GetComponent<Text>().text);
		Assert.Equal(InvestigationState.justFound, InvestigationManager.instance.GetState("Love letter"));

		notebook.SelectNextPane(1);
		Step(2);
		MenuObjectNotebookObject letter = NoteButtonOf(notebook.panes[1], "Love letter");
		Assert.Same(letter.GetMenuButton(), MenuInput.instance.GetCurrentSelectedObject());
		Assert.Equal(InvestigationState.found, InvestigationManager.instance.GetState("Love letter"));
		notebook.CloseNotebook(true);
		InvestigationManager.instance.Utilize("Love letter");
		SaveManager.SaveFile(false);

		Object.Destroy(menus.transform.root.gameObject);
		Step();
		SaveManager.LoadFile();
		MenuObjectNotebook reloaded = StoryScene.Menus().GetNotebook();
		Step();
		Assert.NotSame(notebook, reloaded);
		Assert.Equal(InvestigationState.found, InvestigationManager.instance.GetState("Boss"));
		Assert.Equal(InvestigationState.used, InvestigationManager.instance.GetState("Love letter"));
		Assert.Same(reloaded.panes[0].noteObjects[0], NoteButtonOf(reloaded.panes[0], "Boss"));
		Assert.Same(reloaded.panes[1].noteObjects[0], NoteButtonOf(reloaded.panes[1], "Love letter"));
		Assert.Null(NoteButtonOf(reloaded.panes[0], "Freya"));
	}

	static ObjectiveManager Objectives(params ObjectiveManager.Objective[] list)
	{
		GameObject go = new GameObject("Objectives");
		go.SetActive(false);
		ObjectiveManager objectives = go.AddComponent<ObjectiveManager>();
		objectives.objectives.AddRange(list);
		go.SetActive(true);
		return objectives;
	}

	NPC Freya()
	{
		Player();
		NPC freya = Npc("Freya", new Vector2(6, 0.8f));
		freya.defaultDeductionDialogue = Talk("farewell");
		Step(2);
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
		interact.GetCurrentlyActiveWindow().GetButtonFromObject(InvestigationManager.instance.FindByName("Love letter")).SelectItem();
		interact.confirmWindow.ConfirmSelection();
		Assert.True(interact.failedWindow.gameObject.activeSelf);
		Step(30);
		Assert.Equal("Freya + default", interact.failedWindow.transform.Find("Sentence").GetComponent<Text>().text);
		Assert.Equal(InvestigationState.justFound, InvestigationManager.instance.GetState("Love letter"));
		interact.failedWindow.DismissMessage();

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
		interact.caseFilesSpawnOptions = Talk("greeting");
		interact.caseFileDialogue = new[] { new CaseFileDialogue { caseFileName = "Funderdome case", conversationID = "letter", completedObjective = "Solve", followupObjective = "Report" } };
		Objectives(new ObjectiveManager.Objective { name = "Solve", type = ObjectiveManager.Objective.ObjectiveType.TriggerActivated, description = "Solve the case" },
			new ObjectiveManager.Objective { name = "Report", type = ObjectiveManager.Objective.ObjectiveType.TriggerActivated, description = "Report back" });
		MenuObjectObjectivesText solveLine = ObjectiveManager.instance.ActivateByName("Solve", true).GetAttachedText();

		freya.StartCaseFile();
		MenuObjectNotebookInterObject caseItem = interact.GetCurrentlyActiveWindow().GetButtonFromObject(InvestigationManager.instance.FindByName("Funderdome case"));
		Assert.True(caseItem.GetMenuButton().interactable);
		caseItem.SelectItem();
		interact.confirmWindow.ConfirmSelection();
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
		Objectives(new ObjectiveManager.Objective { name = "Walk", type = ObjectiveManager.Objective.ObjectiveType.ActionPerformed, actionToPerform = global::Player.ActionState.Moving, description = "Walk right" });
		Step(30);

		ObjectiveManager.Objective walk = ObjectiveManager.instance.ActivateByName("Walk", true);
		MenuObjectObjectivesText line = walk.GetAttachedText();
		Assert.True(line.gameObject.activeInHierarchy);
		Assert.Equal("Walk right", line.GetComponentInChildren<Text>().text);
		Step(10);
		Assert.True(walk.GetActive());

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
		GameObject roomGo = new GameObject("Room");
		roomGo.transform.position = new Vector3(0, 5);
		Room room = roomGo.AddComponent<Room>();
		room.roomSize = new Vector2(80, 30);
		room.roomExtent = room.roomSize * 0.5f;
		room.cameraOrthoSize = 5;
		Camera.main.gameObject.AddComponent<CameraMovement>();
		GameObject bars = StoryScene.UI(null, "Letterbox");
		bars.AddComponent<CanvasScaler>();
		bars.AddComponent<Letterbox>();
		StoryScene.UI<Image>(bars, "Up");
		StoryScene.UI<Image>(bars, "Down");

		GameObject cutGo = new GameObject("Cutscene");
		cutGo.SetActive(false);
		CutsceneEvent cutscene = cutGo.AddComponent<CutsceneEvent>();
		System.Collections.Generic.List<string> fired = new System.Collections.Generic.List<string>();
		cutscene.controlPoints = new CutsceneControlPoint[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject pointGo = new GameObject("Point " + i);
			pointGo.transform.SetParent(cutGo.transform);
			pointGo.transform.position = new Vector3(10 + 10 * i, 5);
			CutsceneControlPoint point = pointGo.AddComponent<CutsceneControlPoint>();
			point.speed = 0.5f;
			point.zoomValue = 6 - i;
			point.waitAmount = 0.2f;
			string n = pointGo.name;
			point.onEnter.AddListener(() => fired.Add("enter " + n));
			point.onExit.AddListener(() => fired.Add("exit " + n));
			cutscene.controlPoints[i] = point;
		}
		cutscene.endTranslationSpeed = 0.5f;
		GameObject zone = EnemyScene.Box("Cutscene Zone", new Vector2(4, 1), new Vector2(1, 4));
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
		for (int i = 0; i < 600 && CutsceneEvent.active; i++)
		{
			Step();
			maxX = Mathf.Max(maxX, Camera.main.transform.position.x);
		}
		Step(20);
		Assert.False(CutsceneEvent.active);
		Assert.Equal(20f, maxX, 2);
		Assert.Equal(new[] { "exit Point 0", "enter Point 0", "exit Point 0", "enter Point 1" }, fired);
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
		spawner.sentenceID = "ask";
		spawner.CallSpawnDialogue();
		DialogueBoxHandler.DialogueBox parts = DialogueHandler.activeHandler.GetDialogueBox();
		Step(40);
		Assert.Equal("Have we met?", parts.currentText.text);
		Press(KeyCode.LeftControl);
		Step(40);
		Assert.Equal("Nice to meet you.", parts.currentText.text);
		Press(KeyCode.LeftControl);
		Step(5);
		Assert.False(DialogueHandler.dialogueInProgress);
		Assert.False(SaveManager.GetBool("met Skip"));
	}

	[Fact]
	public void FlagsSetPastThePointOfNoReturnRollBackWithTheRiftCaseAndItsEvidence()
	{
		DialogueHandler story = DialogueHandler.instance;
		story.SetDialogueVariable("tutorialOver", true);
		InvestigationManager.instance.Discover("RIFT case");
		InvestigationManager.instance.Discover("Dimensional goo");
		InvestigationManager.instance.Utilize("RIFT case");
		InvestigationManager.instance.Utilize("Dimensional goo");
		SaveManager.Set("pointOfNoReturn", true);
		story.SetDialogueVariable("secretEnding", true);
		Assert.True(story.CheckDialogueVariable("secretEnding"));
		Assert.False(SaveManager.GetBool("secretEnding"));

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
		DialogueSpawner spawner = Talk("briefing");
		spawner.boxType = DialogueHandler.BoxType.FullScreen;
		spawner.CallSpawnDialogue();
		AudioMixer mixer = GameManager.instance.audioMixer;
		Assert.Equal("In Dialogue", mixer.currentSnapshot.name);
		Assert.Contains("Briefing", MusicManager.GetActiveClip().name);

		DialogueBoxHandler box = DialogueHandler.activeHandler;
		DialogueBoxHandler.DialogueBox parts = box.GetDialogueBox();
		DialoguePortraitHandler[] slots = parts.portraits;
		Step(10);
		Assert.Equal("", parts.currentText.text);
		box.TriggerBoxOpened();
		Step(10);
		Assert.Equal(DialoguePortraitHandler.PortraitState.InTransition, slots[0].GetState());
		Assert.Equal("", parts.currentText.text);
		slots[0].TriggerTransitionFinished();
		Step(40);
		Assert.Equal("Agent, listen.", parts.currentText.text);

		Press(KeyCode.LeftControl);
		slots[0].TriggerTransitionFinished();
		slots[1].TriggerTransitionFinished();
		Step(40);
		Assert.Equal("Enough.", parts.currentText.text);
		Assert.Equal(DialoguePortraitHandler.PortraitState.OnScreenOffFocus, slots[0].GetState());
		Assert.Equal(DialoguePortraitHandler.PortraitState.OnScreenInFocus, slots[1].GetState());
		Assert.Equal("Boss", slots[1].GetCharacterName());

		Press(KeyCode.LeftControl);
		slots[0].TriggerTransitionFinished();
		slots[1].TriggerTransitionFinished();
		Step(40);
		Assert.Equal("Fine.", parts.currentText.text);
		Assert.Equal(DialoguePortraitHandler.PortraitState.OnScreenInFocus, slots[0].GetState());

		Press(KeyCode.LeftControl);
		Step(20);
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
		Press(KeyCode.LeftControl);
		slot.TriggerTransitionFinished();
		Step(10);

		Assert.False(DialogueHandler.dialogueInProgress);
		Assert.True(LevelTransition.transitionActive);
		Assert.Equal(1, flips);
		Assert.True(after.isActive);
	}

	[Fact]
	public void SkippingAReplayedConversationAppliesItsLastMusicAndItsUnlocksThenCloses()
	{
		Player();
		LevelManager level = new GameObject("LevelManager").AddComponent<LevelManager>();
		level.levelName = "swamp";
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

		Press(KeyCode.Escape);
		Assert.True(DialogueHandler.dialogueInProgress);
		Press(KeyCode.Escape);
		box.GetDialogueBox().portraits[0].TriggerTransitionFinished();
		Step(5);
		Assert.False(DialogueHandler.dialogueInProgress);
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
		Assert.Same(radio, parts.portrait.material);
		foreach (string line in new[] { "Agent, come in.", "Static...", "Agent, come in.", "Never mind." })
		{
			Step(40);
			Assert.Equal(line, parts.currentText.text);
			Assert.Equal(line == "Agent, come in.", parts.portrait.material == radio);
			Press(KeyCode.LeftControl);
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
