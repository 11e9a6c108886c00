// One test a job, through the plug-in as the loader and the game join it, then the rules they rest
// on. The plug-in's state is static, so the tests run one at a time in this one class.
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx.Configuration;
using Dorvovik_Core;
using NorlaTra;
using UnityEngine;
using Xunit;
using static NorlaTra.RedHealthBarsPlugin;

public class RedHealthBarsTests : IDisposable
{
    /// <summary>
    /// The only object the plug-in component lives on; Draw sends OnGUI to it.
    /// </summary>
    private static readonly GameObject loader = new GameObject("BepInEx_Manager");
    /// <summary>
    /// Setting values right after load, in the order of CorePlugin.Ayarlar, so the restore in
    /// Dispose can match them by index.
    /// </summary>
    private static readonly List<object> bound;
    private readonly Player player;

    // Loaded once, as the loader does (a second Awake would patch the game twice), before any test.
    static RedHealthBarsTests()
    {
        loader.AddComponent<RedHealthBarsPlugin>();
        // Taken after AddComponent has run the plug-in's Awake, so these are the bound defaults:
        // true, true, true, 25 and 7.
        bound = CorePlugin.Ayarlar.ConvertAll(a => a.Deger);
    }

    public RedHealthBarsTests()
    {
        Screen.width = 1920;
        Screen.height = 1080;
        // Every bar left by an earlier test has run out by now.
        Time.time += 100f;
        // A new viewing player per test; tests set its m_hovering and m_hoveringCreature to fake
        // what it is looking at.
        player = Scene.Viewer(0f, 0f);
    }

    public void Dispose()
    {
        // Destroyed objects compare equal to null, so GetAllCharacters drops the creatures and
        // RaycastAll skips the colliders in the next test.
        Scene.Spawned.ForEach(UnityEngine.Object.Destroy);
        Scene.Spawned.Clear();
        // Undoes any setting a test changed, so a test that turns the mod off does not blank the
        // rest.
        for (int i = 0; i < bound.Count; i++) CorePlugin.Ayarlar[i].Deger = bound[i];
    }

    // One OnGUI call; the lines the stand-in GUI prints.
    private static string Draw()
    {
        TextWriter console = Console.Out;
        StringWriter screen = new StringWriter();
        Console.SetOut(screen);
        // Runs the plug-in's OnGUI once; every bar it draws comes out as a printed Label or
        // DrawTexture line.
        loader.SendMessage("OnGUI");
        Console.SetOut(console);
        return screen.ToString();
    }

    [Fact]
    public void LoadBindsTheSettingsAndRegistersThemInTheCoreMenu()
    {
        // Each registered Girdi must be the very entry the plug-in bound, in this order, so the
        // core menu edits the live settings.
        Assert.Equal(new ConfigEntryBase[] { ModAktif, KaynakBarlariAktif, IsimGoster, GorusMesafesi, KaynakMesafesi }, CorePlugin.Ayarlar.ConvertAll(a => a.Girdi));
        Assert.Equal(new object[] { true, true, true, 25, 7 }, bound);
        // The range limits of the two distance settings, Ayarlar[3] and Ayarlar[4].
        Assert.Equal("10-50 3-15", CorePlugin.Ayarlar[3].Min + "-" + CorePlugin.Ayarlar[3].Maks + " " + CorePlugin.Ayarlar[4].Min + "-" + CorePlugin.Ayarlar[4].Maks);
    }

    [Fact]
    public void GameHudsOfOrdinaryCreaturesAreHidden()
    {
        EnemyHud hud = Scene.Spawn("EnemyHud", Vector3.zero, Vector3.zero).AddComponent<EnemyHud>();
        Character greyling = Scene.Creature("Greyling", 0f, 10f, 40f, 20f, 1, false);
        Character boss = Scene.Creature("Eikthyr", 5f, 20f, 500f, 500f, 1, true);
        Player other = Scene.Spawn("Other", new Vector3(-5f, 0f, 10f), new Vector3(1f, 2f, 1f)).AddComponent<Player>();
        hud.gameObject.SendMessage("LateUpdate");
        // A Greyling loses the game's HUD while the plug-in is on, but a boss and another player
        // keep theirs.
        Assert.False(hud.IsHudShown(greyling));
        Assert.True(hud.IsHudShown(boss));
        Assert.True(hud.IsHudShown(other));

        // With the mod off, the game's HUD comes back for ordinary creatures too.
        ModAktif.Value = false;
        hud.gameObject.SendMessage("LateUpdate");
        Assert.True(hud.IsHudShown(greyling));
    }

    [Fact]
    public void CreatureBarsShowWoundedHoveredAndAimedCreaturesInRange()
    {
        // Wounded at 21.2 of 40 and level 3: its bar reads 22 / 40, so the health is rounded up,
        // and level 3 gives two stars.
        Scene.Creature("Greyling", -3f, 12f, 40f, 21.2f, 3, false);
        Scene.Creature("Eikthyr", 8f, 20f, 500f, 400f, 1, true);
        Character deer = Scene.Creature("Deer", 3f, 10f, 20f, 20f, 1, false);
        Scene.Creature("Boar", 0f, 10f, 30f, 30f, 1, false);
        Scene.Creature("Troll", -2f, 30f, 600f, 100f, 1, false);
        Scene.Creature("Neck", 0f, -5f, 10f, 5f, 1, false);
        string frame = Draw();
        Assert.Contains(" Greyling\n", frame);
        Assert.Contains(" ★★\n", frame);
        Assert.Contains(" 22 / 40\n", frame);
        Assert.Contains(" 106 11 ", frame);
        Assert.Contains(" 142 13 ", frame);
        // Boar is at full health but straight ahead at x 0, where the viewer's aim falls, so it
        // still gets a bar.
        Assert.Contains(" Boar\n", frame);
        // Deer is at full health and off the centre line; Troll is wounded but at depth 30, beyond
        // the view distance of 25; Neck is behind the viewer. None of them gets a bar.
        Assert.DoesNotContain(" Deer\n", frame);
        Assert.DoesNotContain(" Troll\n", frame);
        Assert.DoesNotContain(" Neck\n", frame);

        // Hovering alone is enough to show the full-health Deer.
        player.m_hoveringCreature = deer;
        Assert.Contains(" Deer\n", Draw());
    }

    [Fact]
    public void ResourceBarsShowTheHealthLeftAfterAHitFor3Seconds()
    {
        // Worked numbers: 100 - 30 = 70, 60 - 25 = 35, 50 - 10 = 40, 80 - 35 = 45 and, for the ore
        // area, 120 - 45 = 75.
        Scene.Resource<TreeBase>("Birch2", 3f, 5f).Damage(new HitData { m_damage = 30f });
        TreeLog log = Scene.Resource<TreeLog>("FirTree_log", -3f, 5f);
        log.Damage(new HitData { m_damage = 25f });
        Scene.Resource<Destructible>("Rock_3", 5f, 6f).Damage(new HitData { m_damage = 10f });
        Scene.Resource<MineRock>("MineRock_Tin", -5f, 6f).Damage(new HitData { m_damage = 35f });
        Scene.OreRock("rock_silver", 2f, 9f, 1).DamageArea(0, new HitData { m_damage = 45f, m_point = new Vector3(2f, 1f, 8f) });
        string frame = Draw();
        Assert.Contains(" Huş Ağacı\n", frame);
        Assert.Contains(" 70 / 100\n", frame);
        Assert.Contains(" Köknar Tomruğu\n", frame);
        Assert.Contains(" 35 / 60\n", frame);
        Assert.Contains(" Kaya\n", frame);
        Assert.Contains(" 40 / 50\n", frame);
        Assert.Contains(" Kalay Yatağı\n", frame);
        Assert.Contains(" 45 / 80\n", frame);
        Assert.Contains(" Gümüş Damarı\n", frame);
        Assert.Contains(" 75 / 120\n", frame);

        // 35 - 40 leaves the log below 0, so it is destroyed and its bar goes at once instead of
        // lasting out its 3 seconds.
        log.Damage(new HitData { m_damage = 40f });
        Assert.DoesNotContain(" Köknar Tomruğu\n", Draw());

        Time.time += 2.9f;
        Assert.Contains(" Huş Ağacı\n", Draw());
        // 2.9 s after the hits the bars still show; at 3.1 s nothing at all is drawn.
        Time.time += 0.2f;
        Assert.Equal("", Draw());
    }

    [Fact]
    public void ResourceBarsShowWhileLookedAtWithinReach()
    {
        TreeLog log = Scene.Resource<TreeLog>("oak_log", -3f, 5f);
        // The rock sits straight ahead at depth 5, so it is shown as aimed at while the log is
        // shown as hovered.
        Scene.Resource<Destructible>("rock1", 0f, 5f);
        player.m_hovering = log.gameObject;
        string frame = Draw();
        Assert.Contains(" Meşe Tomruğu\n", frame);
        Assert.Contains(" Kaya\n", frame);

        player.m_hovering = null;
        // Both resources are 5 or more away, past a reach of 3, so neither shows once the log is
        // no longer hovered.
        KaynakMesafesi.Value = 3;
        Time.time += 0.4f;
        frame = Draw();
        Assert.DoesNotContain(" Meşe Tomruğu\n", frame);
        Assert.DoesNotContain(" Kaya\n", frame);

        KaynakMesafesi.Value = 7;
        // The boar stands at depth 3 on the centre line, in front of the rock at depth 5, and the
        // rock's bar no longer shows.
        Scene.Creature("Boar", 0f, 3f, 30f, 30f, 1, false);
        frame = Draw();
        Assert.Contains(" Boar\n", frame);
        Assert.DoesNotContain(" Kaya\n", frame);
    }

    [Fact]
    public void SettingsTurnOffResourceBarsNamesAndTheMod()
    {
        Scene.Creature("Greyling", -3f, 12f, 40f, 22f, 1, false);
        Scene.Resource<TreeBase>("Beech1", 3f, 5f).Damage(new HitData { m_damage = 30f });
        // The damaged Beech1 and the aimed-at rock both lose their bars, while creature bars stay.
        KaynakBarlariAktif.Value = false;
        Scene.Resource<Destructible>("rock1", 0f, 5f);
        string frame = Draw();
        Assert.Contains(" Greyling\n", frame);
        Assert.DoesNotContain(" / 100\n", frame);
        Assert.DoesNotContain(" / 50\n", frame);

        // The health figures stay but the name lines go.
        IsimGoster.Value = false;
        frame = Draw();
        Assert.Contains(" 22 / 40\n", frame);
        Assert.DoesNotContain(" Greyling\n", frame);

        // With the mod off, OnGUI prints nothing at all.
        ModAktif.Value = false;
        Assert.Equal("", Draw());
    }

    [Fact]
    public void ResourceNamesFollowTheirOrderAndCleanUnknownNames()
    {
        foreach (string name in new[] { "PineStone", "Pine_log", "$troll_hut_frac(Clone)" })
        {
            // One point of damage is enough to bring up each bar, so each name can be checked.
            Scene.Resource<Destructible>(name, 3f, 5f).Damage(new HitData { m_damage = 1f });
        }
        string frame = Draw();
        Assert.Contains(" Çam Ağacı\n", frame);
        Assert.Contains(" Çam Tomruğu\n", frame);
        // An unknown name such as $troll_hut_frac(Clone) must come out as Troll hut.
        Assert.Contains(" Troll hut\n", frame);
    }

    [Fact]
    public void EachOreAreaKeepsItsOwnBarAndBarsShowTheHealthTheZdoKeeps()
    {
        TreeBase tree = Scene.Resource<TreeBase>("Beech1", -3f, 5f);
        tree.Damage(new HitData { m_damage = 30f });
        MineRock5 ore = Scene.OreRock("MineRock_Copper", 2f, 6f, 2);
        ore.DamageArea(0, new HitData { m_damage = 10f, m_point = new Vector3(2f, 1f, 5f) });
        ore.DamageArea(1, new HitData { m_damage = 30f, m_point = new Vector3(4f, 1f, 5f) });
        string frame = Draw();
        // Area 0 at 120 - 10 = 110 and area 1 at 120 - 30 = 90 each get their own bar.
        Assert.Contains(" 110 / 120\n", frame);
        Assert.Contains(" 90 / 120\n", frame);

        // Once the bars have run out, a new hit starts from the health the ZDO keeps, and a
        // hovered area shows its own.
        Time.time += 4f;
        Draw();
        tree.Damage(new HitData { m_damage = 30f });
        ore.DamageArea(0, new HitData { m_damage = 10f, m_point = new Vector3(2f, 1f, 5f) });
        player.m_hovering = ore.m_hitAreas[1].gameObject;
        frame = Draw();
        // The tree goes from the 70 its ZDO kept to 40, and area 0 from 110 to 100, rather than
        // from full health.
        Assert.Contains(" 40 / 100\n", frame);
        Assert.Contains(" 100 / 120\n", frame);
        Assert.Contains(" 90 / 120\n", frame);

        // A broken area's bar goes at once.
        ore.DamageArea(0, new HitData { m_damage = 100f });
        Assert.DoesNotContain(" 0 / 120\n", Draw());
    }
}
