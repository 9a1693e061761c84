/*
 * Works out which galaxy system and planet a scene object stands for from its object name, and
 * passes rendering and enemy lookups on to the GalaxyEnemyNode children under it. Both ids are
 * taken from ConfigManager.CONFIG_GALAXY by index and cached once found, unless they are set
 * directly. planetConfig is then read using both ids. nodes collects the child nodes on first use
 * and points each one back at this map, so Render, GetFirstEnemy and GetBoss all go through it.
 */
using UnityEngine;
using LitJson;

public class PlanetMap : MonoBehaviour {
    string _planetId;
    public string planetId { get {
            if (string.IsNullOrEmpty(_planetId))
            {
                // Everything from the first space onward is cut off the GameObject's own name, so
                // the index parse below sees only the leading part.
                if (name.Contains(" "))
                {
                    name = name.Split(' ')[0];
                }
                // Example: an object named "2_5 (1)" is first renamed "2_5", so systemId is the
                // key at index 2 of CONFIG_GALAXY and this id is the key at index 5 of that
                // system's planets.
                _planetId = ConfigManager.CONFIG_GALAXY[systemId]["planets"].GetKeyByIndex(int.Parse(name.Split('_')[1]));
            }
            return _planetId;
        } set { _planetId = value; } }
    public string _systemId;
    public string systemId { get {
            if (string.IsNullOrEmpty(_systemId))
            {
                if (name.Contains(" "))
                {
                    name = name.Split(' ')[0];
                }
                _systemId = ConfigManager.CONFIG_GALAXY.GetKeyByIndex(int.Parse(name.Split('_')[0]));
            }
            return _systemId;
        } set { _systemId = value; } }
    public FactoryObject effectNextNode;
    public JsonData planetData;
    private JsonData _planetConfig;
    public JsonData planetConfig { get {
            if (_planetConfig == null)
            {
                _planetConfig = ConfigManager.CONFIG_GALAXY[systemId]["planets"][planetId];
            }
            return _planetConfig;
        }
        set { _planetConfig = value; } }
    GalaxyEnemyNode[] _nodes;
    public GalaxyEnemyNode[] nodes { get {
            // An empty result is fetched again on the next access, just like a null one, so a map
            // without enemy nodes searches its children every time.
            if (_nodes == null || _nodes.Length == 0)
            {
                _nodes = GetComponentsInChildren<GalaxyEnemyNode>();
                foreach(GalaxyEnemyNode node in _nodes)
                {
                    node.planet = this;
                }
            }
            return _nodes;
        }
        set { _nodes = value; } }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Render()
    {
        for (int i=0; i<nodes.Length;i++)
        {
            nodes[i].Render();
        }
    }

    public GalaxyEnemyNode GetFirstEnemy()
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            if (!string.IsNullOrEmpty(nodes[i].heroId))
            {
                return nodes[i];
            }
        }
        return null;
    }

    public GalaxyEnemyNode GetBoss()
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            if (!string.IsNullOrEmpty(nodes[i].heroId) && nodes[i].isBoss)
            {
                return nodes[i];
            }
        }
        return null;
    }


}
