// Stand-in for the game's own classes, plain: creatures, the player, the HUDs, and resources whose
// Damage takes health off the ZDO of their ZNetView and destroys them at 0. Patched methods are
// never inlined, and their parameter names are the ones the plug-in's postfixes ask for.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Game types reduced to fields and direct calls: nothing is networked, and a hit's total damage is
/// just m_damage, where the game sums the hit's damage types.
/// </summary>
public class HitData
{
    public Vector3 m_point;
    public float m_damage;

    public float GetTotalDamage()
    {
        return m_damage;
    }
}

public class ZDO
{
    private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

    public float GetFloat(string name, float defaultValue = 0f)
    {
        return floats.TryGetValue(name, out float value) ? value : defaultValue;
    }

    public void Set(string name, float value)
    {
        floats[name] = value;
    }
}

public static class ZDOVars
{
    public static string s_health = "health";
}

public class ZNetView : MonoBehaviour
{
    private readonly ZDO m_zdo = new ZDO();

    public ZDO GetZDO()
    {
        return m_zdo;
    }

    public bool IsValid()
    {
        return m_zdo != null;
    }

    // Takes the hit off the health kept under the key, which starts at maxHealth; true once it is gone.
    internal static bool Damage(Component target, string key, float maxHealth, HitData hit)
    {
        ZDO zdo = target.GetComponent<ZNetView>().GetZDO();
        float health = zdo.GetFloat(key, maxHealth) - hit.GetTotalDamage();
        zdo.Set(key, health);
        return health <= 0f;
    }
}

public class Character : MonoBehaviour
{
    private static readonly List<Character> s_characters = new List<Character>();
    public string m_name = "";
    public bool m_boss;
    public float m_health = 10f;
    private int m_level = 1;
    private float? m_currentHealth;

    private void Awake()
    {
        s_characters.Add(this);
    }

    public static List<Character> GetAllCharacters()
    {
        s_characters.RemoveAll(c => c == null);
        return s_characters;
    }

    public virtual bool IsPlayer() => false;
    public bool IsBoss() => m_boss;
    public bool IsDead() => GetHealth() <= 0f;
    public float GetHealth() => m_currentHealth ?? m_health;
    public void SetHealth(float health) => m_currentHealth = health;
    public float GetMaxHealth() => m_health;
    public string GetHoverName() => m_name;
    public int GetLevel() => m_level;
    public void SetLevel(int level) => m_level = level;

    public Vector3 GetTopPoint()
    {
        Bounds b = GetComponentInChildren<Collider>().bounds;
        return new Vector3(b.center.x, b.max.y, b.center.z);
    }
}

public class Player : Character
{
    public static Player m_localPlayer;
    public GameObject m_hovering;
    public Character m_hoveringCreature;

    public override bool IsPlayer() => true;
    public GameObject GetHoverObject() => m_hovering;
    public Character GetHoverCreature() => m_hoveringCreature;
}

public class Hud : MonoBehaviour
{
    public static Hud instance;

    private void Awake()
    {
        instance = this;
    }
}

public class EnemyHud : MonoBehaviour
{
    private class HudData
    {
        public GameObject m_gui;
    }

    private readonly Dictionary<Character, HudData> m_huds = new Dictionary<Character, HudData>();

    private void LateUpdate()
    {
        UpdateHuds(Player.m_localPlayer);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateHuds(Player player)
    {
        foreach (Character c in Character.GetAllCharacters())
        {
            if (c == player) continue;
            if (!m_huds.TryGetValue(c, out HudData hud)) m_huds[c] = hud = new HudData { m_gui = new GameObject("EnemyHud " + c.name) };
            hud.m_gui.SetActive(true);
        }
    }

    // For the host, which has no screen to look at.
    public bool IsHudShown(Character c)
    {
        return m_huds.TryGetValue(c, out HudData hud) && hud.m_gui.activeSelf;
    }
}

public class TreeBase : MonoBehaviour
{
    public float m_health = 100f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (ZNetView.Damage(this, ZDOVars.s_health, m_health, hit)) Destroy(gameObject);
    }
}

public class TreeLog : MonoBehaviour
{
    public float m_health = 60f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (ZNetView.Damage(this, ZDOVars.s_health, m_health, hit)) Destroy(gameObject);
    }
}

public class Destructible : MonoBehaviour
{
    public float m_health = 50f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (ZNetView.Damage(this, ZDOVars.s_health, m_health, hit)) Destroy(gameObject);
    }
}

public class MineRock : MonoBehaviour
{
    public float m_health = 80f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (ZNetView.Damage(this, ZDOVars.s_health, m_health, hit)) Destroy(gameObject);
    }
}

public class MineRock5 : MonoBehaviour
{
    // Health of each area.
    public float m_health = 120f;
    // The area colliders, in area order; the host fills it.
    public List<Collider> m_hitAreas = new List<Collider>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DamageArea(int hitAreaIndex, HitData hit)
    {
        if (ZNetView.Damage(this, "health" + hitAreaIndex, m_health, hit)) Destroy(m_hitAreas[hitAreaIndex].gameObject);
    }

    private int GetAreaIndex(Collider area)
    {
        return m_hitAreas.IndexOf(area);
    }
}
