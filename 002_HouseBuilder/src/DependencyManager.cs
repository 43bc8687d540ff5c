/*
 * Scene-persistent holder of static manager references. The plain managers are created by static
 * initialisers; the component-based ones are found among this object's children in Awake, after
 * which money and settings are initialised and the main menu is loaded. Code that reads the
 * component-based statics before this Awake runs sees null.
 */
using UnityEngine;

public class DependencyManager : MonoBehaviour
{
    public static ActionProgressManager actionProgressManager;
    public static AudioManager audioManager;

    public static DataManager dataManager = new DataManager();

    public static ExperienceManager experienceManager;
    public static MoneyManager moneyManager = new MoneyManager();
    public static QuestManager questManager;
    public static SceneLoader sceneLoader;
    public static ShopManager shopManager;
    public static StatsManager statsManager = new StatsManager();
    public static TranslationManager translationManager;
    public static SettingsManager settingsManager = new SettingsManager();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        actionProgressManager = GetComponentInChildren<ActionProgressManager>();
        audioManager = GetComponentInChildren<AudioManager>();
        experienceManager = GetComponentInChildren<ExperienceManager>();
        questManager = GetComponentInChildren<QuestManager>();
        sceneLoader = GetComponentInChildren<SceneLoader>();
        shopManager = GetComponentInChildren<ShopManager>();
        translationManager = GetComponentInChildren<TranslationManager>();

        moneyManager.InitializeMoney();
        settingsManager.LoadSettingsValues();

        // This runs last so that every reference is assigned before the main menu loads.
        sceneLoader.LoadScene(Scene.MainMenu,false);
    }
}
