/*
 * Fills four dropdowns from configuration with AI difficulty names, map ids and hero names, all
 * upper-cased. Init must be called to populate them. Enabling or disabling this component shows or
 * hides the player, enemy and AI dropdowns but leaves the map dropdown alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngameDebugManager : MonoBehaviour
{
    public Dropdown ddAI;
    public Dropdown ddEnemy;
    public Dropdown ddMap;
    public Dropdown ddPlayer;
    public List<string> foughtHeroIds;
    public List<string> unlockedHeroIds;

    public void Init()
    {
        // Clearing first keeps repeated Init calls from appending duplicate options.
        this.ddAI.ClearOptions();
        // Adds one option per entry of the DifLevel list, in list order, labelled by its name
        // field.
        for (int i = 0; i < ConfigManager.CONFIG_AI["DifLevel"].Count; i++)
        {
            this.ddAI.options.Add(new Dropdown.OptionData(ConfigManager.CONFIG_AI["DifLevel"][i]["name"].ToString().ToUpper()));
        }
        this.unlockedHeroIds = new List<string>();
        this.foughtHeroIds = new List<string>();
        // A hero can appear in both lists. The enemy list takes a hero only after at least one
        // recorded fight against it.
        foreach (string heroId in ConfigManager.baseHeroIds)
        {
            if (ConfigManager.IsHeroUnlocked(heroId))
            {
                this.unlockedHeroIds.Add(heroId);
            }
            if (ConfigManager.GetHeroFightsAgainst(heroId) > 0)
            {
                this.foughtHeroIds.Add(heroId);
            }
        }
        this.ddMap.ClearOptions();
        foreach (string mapId in ConfigManager.fullMapIds)
        {
            this.ddMap.options.Add(new Dropdown.OptionData(mapId.ToUpper()));
        }
        this.ddPlayer.ClearOptions();
        this.ddEnemy.ClearOptions();
        // With a debug login or in the Windows editor, both hero dropdowns list every base hero.
        // Otherwise players choose from unlocked heroes and enemies from heroes already fought.
        if (ConfigManager.isLoggedInDebug || (Application.platform == RuntimePlatform.WindowsEditor))
        {
            foreach (string heroId in ConfigManager.baseHeroIds)
            {
                this.ddPlayer.options.Add(new Dropdown.OptionData(ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString().ToUpper()));
                this.ddEnemy.options.Add(new Dropdown.OptionData(ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString().ToUpper()));
            }
        }
        else
        {
            foreach (string heroId in this.unlockedHeroIds)
            {
                this.ddPlayer.options.Add(new Dropdown.OptionData(ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString().ToUpper()));
            }
            foreach (string heroId in this.foughtHeroIds)
            {
                this.ddEnemy.options.Add(new Dropdown.OptionData(ConfigManager.CONFIG_CHARACTERS[heroId]["name"].ToString().ToUpper()));
            }
        }
    }

    /// <summary>
    /// Mirrors OnEnable so the dropdowns follow this component's active state.
    /// </summary>
    private void OnDisable()
    {
        this.ddPlayer.gameObject.SetActive(false);
        this.ddEnemy.gameObject.SetActive(false);
        this.ddAI.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        this.ddPlayer.gameObject.SetActive(true);
        this.ddEnemy.gameObject.SetActive(true);
        this.ddAI.gameObject.SetActive(true);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
