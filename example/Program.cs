// The host's part, which the loader, the engine and the game would do: load the plug-in, build a
// small scene, let the game hit and update its huds, and draw frames.
using System;
using System.Collections.Generic;
using Dorvovik_Core;
using NorlaTra;
using UnityEngine;

public static class Scene
{
    public static readonly List<GameObject> Spawned = new List<GameObject>();

    // The local player at x, 0, z, with the main camera at eye height looking along +Z, and the Hud.
    public static Player Viewer(float x, float z)
    {
        Player player = Spawn("Player", new Vector3(x, 0f, z), new Vector3(0.8f, 2f, 0.8f)).AddComponent<Player>();
        Player.m_localPlayer = player;
        Spawn("Main Camera", new Vector3(x, 1.6f, z), Vector3.zero).AddComponent<Camera>();
        Spawn("Hud", Vector3.zero, Vector3.zero).AddComponent<Hud>();
        return player;
    }

    // A GameObject standing at pos, with a collider of the given size when it has one.
    public static GameObject Spawn(string name, Vector3 pos, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.transform.position = pos;
        if (size != Vector3.zero) go.AddComponent<Collider>().bounds = new Bounds(pos + Vector3.up * (size.y / 2f), size);
        Spawned.Add(go);
        return go;
    }

    public static Character Creature(string name, float x, float z, float maxHealth, float health, int level, bool boss)
    {
        Character c = Spawn(name, new Vector3(x, 0f, z), new Vector3(1f, 2f, 1f)).AddComponent<Character>();
        c.m_name = name;
        c.m_health = maxHealth;
        c.SetHealth(health);
        c.SetLevel(level);
        c.m_boss = boss;
        return c;
    }

    // A resource of type T with its ZNetView and a 2 x 3 x 2 collider.
    public static T Resource<T>(string name, float x, float z) where T : Component
    {
        GameObject go = Spawn(name, new Vector3(x, 0f, z), new Vector3(2f, 3f, 2f));
        go.AddComponent<ZNetView>();
        return go.AddComponent<T>();
    }

    // A MineRock5 whose areas are child objects side by side along x.
    public static MineRock5 OreRock(string name, float x, float z, int areas)
    {
        MineRock5 rock = Spawn(name, new Vector3(x, 0f, z), Vector3.zero).AddComponent<MineRock5>();
        rock.gameObject.AddComponent<ZNetView>();
        for (int i = 0; i < areas; i++)
        {
            GameObject area = Spawn(name + " area " + i, new Vector3(x + 2f * i, 0f, z), new Vector3(2f, 3f, 2f));
            area.transform.parent = rock.transform;
            rock.m_hitAreas.Add(area.GetComponent<Collider>());
        }
        return rock;
    }
}

public static class Program
{
    public static void Main()
    {
        Console.WriteLine("== 1. Load the plug-in as the loader does");
        GameObject loader = new GameObject("BepInEx_Manager");
        loader.AddComponent<RedHealthBarsPlugin>();
        foreach (Ayar ayar in CorePlugin.Ayarlar)
        {
            Console.WriteLine(ayar.Bolum + " / " + ayar.Baslik + " = " + ayar.Deger + (ayar.Maks > 0 ? " (" + ayar.Min + "-" + ayar.Maks + ")" : ""));
        }

        Console.WriteLine("== 2. Scene: a player, three creatures, a tree, a log, a rock ahead and an ore rock");
        Screen.width = 1920;
        Screen.height = 1080;
        Player player = Scene.Viewer(0f, 0f);
        EnemyHud enemyHud = new GameObject("EnemyHud").AddComponent<EnemyHud>();
        Character[] creatures =
        {
            Scene.Creature("Greyling", -3f, 12f, 40f, 22f, 3, false),
            Scene.Creature("Deer", 3f, 10f, 20f, 20f, 1, false),
            Scene.Creature("Eikthyr", -8f, 22f, 500f, 400f, 1, true)
        };
        TreeBase tree = Scene.Resource<TreeBase>("Beech1", 2f, 6f);
        TreeLog log = Scene.Resource<TreeLog>("beech_log(Clone)", -2f, 6f);
        Scene.Resource<Destructible>("rock4", 0f, 5f);
        MineRock5 ore = Scene.OreRock("MineRock_Copper", -6f, 7f, 2);
        player.m_hovering = log.gameObject;
        player.m_hoveringCreature = creatures[1];

        Console.WriteLine("== 3. The game hits the tree and ore area 1, then updates its enemy huds");
        tree.Damage(new HitData { m_damage = 35f });
        ore.DamageArea(1, new HitData { m_damage = 50f, m_point = new Vector3(-4f, 1.5f, 6f) });
        enemyHud.gameObject.SendMessage("LateUpdate");
        foreach (Character c in creatures)
        {
            Console.WriteLine(c.m_name + ": game hud " + (enemyHud.IsHudShown(c) ? "shown" : "hidden"));
        }

        Console.WriteLine("== 4. A frame at 0 s");
        loader.SendMessage("OnGUI");

        Console.WriteLine("== 5. A frame at 3.5 s: the hit bars are gone, the hovered log and the rock ahead stay");
        Time.time = 3.5f;
        loader.SendMessage("OnGUI");

        Console.WriteLine("== 6. Kaynak Barlari turned off in the core's menu: creature bars only");
        CorePlugin.Ayarlar.Find(a => a.Baslik == "Kaynak Barlari").Deger = false;
        loader.SendMessage("OnGUI");
    }
}
