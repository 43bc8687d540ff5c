/*
 * Registers the game's scenes with the engine host under the Scene enum's names, and builds the
 * contents of the first two in code; the five house scenes get no builder. BuildInitialization
 * puts each manager on its own child of a DependencyManager root, made by Child, and fills the
 * managers' serialized fields through EngineHost.Set by the field names those classes declare. The
 * main menu gets only its controller and a version label wired to its own text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the game's start: the build list of the seven scenes of the Scene enum,
/// and what the first two scene files hold. The house scenes are not written and load empty.
/// </summary>
public static class StartScenes
{
    public static void Register()
    {
        // Registration order follows the build list, and nameof keeps each name equal to its enum
        // member.
        EngineHost.RegisterScene(nameof(Scene.Initialization), BuildInitialization);
        EngineHost.RegisterScene(nameof(Scene.MainMenu), BuildMainMenu);
        EngineHost.RegisterScene(nameof(Scene.EconomicHouse), null);
        EngineHost.RegisterScene(nameof(Scene.TestHouse), null);
        EngineHost.RegisterScene(nameof(Scene.MansonaryHouse), null);
        EngineHost.RegisterScene(nameof(Scene.ContainerHouse), null);
        EngineHost.RegisterScene(nameof(Scene.ModernHouse), null);
    }

    /// <summary>One object with DependencyManager and, under it, the managers it finds.</summary>
    public static void BuildInitialization()
    {
        var root = new GameObject("DependencyManager", typeof(DependencyManager));

        var progress = Child<ActionProgressManager>(root, "ActionProgressManager");
        EngineHost.Set(progress, "progressCircle", Child<Image>(progress.gameObject, "ProgressCircle"));

        var audio = Child<AudioManager>(root, "AudioManager");
        // Three separate sources are needed because AudioManager swaps and stops the item source's
        // clip; if one source were shared with the music, StopItemSound would cut the music off.
        EngineHost.Set(audio, "musicSource", audio.gameObject.AddComponent<AudioSource>());
        EngineHost.Set(audio, "soundSource", audio.gameObject.AddComponent<AudioSource>());
        EngineHost.Set(audio, "itemSoundSource", audio.gameObject.AddComponent<AudioSource>());
        EngineHost.Set(audio, "menuMusic", EngineHost.CreateAudioClip("MenuMusic", 120f));
        EngineHost.Set(audio, "gameplayMusic", EngineHost.CreateAudioClip("GameplayMusic", 180f));
        // With an empty list, PlaySound(Sound) finds no entry and plays nothing.
        EngineHost.Set(audio, "soundClips", new List<SoundClip>());

        Child<ExperienceManager>(root, "ExperienceManager");

        var quests = Child<QuestManager>(root, "QuestManager");
        quests.quests = Resources.Load<QuestList>("QuestList");
        quests.testQuest = Resources.Load<Quest>("Quests/TestQuest");

        var loader = Child<SceneLoader>(root, "SceneLoader");
        GameObject screen = new GameObject("LoadingScreen");
        screen.transform.SetParent(loader.transform);
        // The loading screen starts hidden; its spinner and trivia texts are its children, so they
        // are hidden with it.
        screen.SetActive(false);
        EngineHost.Set(loader, "loadingScreen", screen);
        EngineHost.Set(loader, "loadingSpinner", Child<Image>(screen, "Spinner").transform);
        EngineHost.Set(loader, "triviaTitleText", Child<TextMeshProUGUI>(screen, "TriviaTitle"));
        EngineHost.Set(loader, "triviaDescriptionText", Child<TextMeshProUGUI>(screen, "TriviaDescription"));
        EngineHost.Set(loader, "triviaList", Resources.Load<TriviaList>("TriviaList"));

        Child<ShopManager>(root, "ShopManager");

        var translations = Child<TranslationManager>(root, "TranslationManager");
        EngineHost.Set(translations, "translationsDictionary", Resources.Load<TranslationsDictionary>("TranslationsDictionary"));
    }

    /// <summary>The menu's controller and its version label.</summary>
    public static void BuildMainMenu()
    {
        new GameObject("MainMenu", typeof(MainMenuController));
        var version = new GameObject("Version", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(BuildDateDisplay));
        version.GetComponent<BuildDateDisplay>().buildDateText = version.GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// Parents with worldPositionStays false, so the child keeps local coordinates and sits at its
    /// parent's origin; the new component is returned so its fields can be wired.
    /// </summary>
    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }
}
