/*
 * Draws red IMGUI health bars above creatures and above harvestable objects such as trees, logs,
 * rocks and ore deposits, and hides the default enemy HUD bars for non-boss creatures. Harmony
 * postfixes on damage methods, plus a per-frame hover and raycast check, add resource targets to a
 * shared static list. Each entry in that list carries an expiry time. Each frame, OnGUI walks
 * every character and that list, reads current health from the networked ZDO where it can, and
 * draws bars through BarCiz. Entries are pruned in OnGUI once they expire, lose their network view
 * or reach zero health.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace NorlaTra
{
    /// <summary>
    /// BepInEx plugin whose static config entries and static resource list are shared by the
    /// Harmony patch methods and the instance OnGUI.
    /// </summary>
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    [BepInDependency("com.dorvovik.core")]
    public class RedHealthBarsPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also used as the Harmony instance id in Awake.
        /// </summary>
        public const string ModGUID = "com.dorvovik.redhealthbars";
        public const string ModName = "NorlaTra";
        public const string ModVersion = "5.0.0";

        /// <summary>
        /// Master switch checked first by every patch and by OnGUI. When it is off, nothing is
        /// recorded, drawn or hidden.
        /// </summary>
        public static ConfigEntry<bool> ModAktif;
        /// <summary>
        /// Range in metres for creature bars. The centre-screen raycast also uses it plus 8 as its
        /// length.
        /// </summary>
        public static ConfigEntry<int> GorusMesafesi;
        /// <summary>
        /// Range in metres for resource bars. OnGUI draws a stored resource bar up to this value
        /// plus 4 from the player.
        /// </summary>
        public static ConfigEntry<int> KaynakMesafesi;
        public static ConfigEntry<bool> KaynakBarlariAktif;
        public static ConfigEntry<bool> IsimGoster;

        /// <summary>
        /// Resource entries shared between the damage patches and hover checks, which add or
        /// refresh them, and OnGUI, which reads, draws and prunes them.
        /// </summary>
        private static readonly List<KaynakCan> kaynaklar = new List<KaynakCan>();
        /// <summary>
        /// Layer mask passed to Physics.RaycastAll for the centre-screen target ray.
        /// </summary>
        private static readonly int HedefKatmanMaskesi = 4494849;

        /// <summary>
        /// One tracked resource bar, keyed by instance id plus bolgeIndex. A MineRock5 can
        /// therefore hold a separate entry per area.
        /// </summary>
        private class KaynakCan
        {
            public int id;
            public Component hedef;
            public ZNetView nv;
            public string ad;
            /// <summary>
            /// World point the bar is drawn at. It also sets the distance test in OnGUI, so it is
            /// measured from here and not from the object pivot.
            /// </summary>
            public Vector3 merkezNokta;
            /// <summary>
            /// Clamped to at least 1 on creation so the fill ratio never divides by zero.
            /// </summary>
            public float maks;
            /// <summary>
            /// Cached health, lowered locally by recorded damage and overwritten by positive ZDO
            /// readings in GercekCanOku.
            /// </summary>
            public float sonBilinenCan;
            /// <summary>
            /// Expiry time in Time.time seconds. After it passes, OnGUI removes the entry.
            /// </summary>
            public float zaman;
            /// <summary>
            /// -1 means the whole object. Values of 0 or more are MineRock5 area indices.
            /// </summary>
            public int bolgeIndex = -1;
        }

        private static Texture2D gradyanKirmiziDoku;
        private static Texture2D arkaPlanDoku;
        private static Texture2D inceCerceveDoku;
        private static Texture2D parlamaDoku;
        private static GUIStyle canYaziStil;
        private static GUIStyle isimYaziStil;
        private static GUIStyle golgeYaziStil;
        private static GUIStyle yildizYaziStil;

        /// <summary>
        /// Binds the five settings and passes them to Dorvovik_Core.CorePlugin.AyarEkle, with
        /// min/max ranges for the two distance settings. It then applies every Harmony patch
        /// declared on this class.
        /// </summary>
        private void Awake()
        {
            ModAktif = Config.Bind("Genel", "ModAktif", true, "Bakilan veya vurulan yaratik, agac ve madenlerin ustunde zarif kirmizi can barini gosterir");
            GorusMesafesi = Config.Bind("Arayuz", "GorusMesafesi", 25, "Yaratik ve hayvan can barlarinin gorunecegi mesafe (10m - 50m)");
            KaynakMesafesi = Config.Bind("Arayuz", "KaynakMesafesi", 7, "Agac, kaya ve maden barlarinin gorunecegi yakin mesafe (3m - 15m)");
            KaynakBarlariAktif = Config.Bind("Genel", "KaynakBarlariAktif", true, "Agac, tomruk, kaya ve maden damarlarinin can barini gosterir");
            IsimGoster = Config.Bind("Arayuz", "IsimGoster", true, "Can barinin uzerinde hedef adini gosterir");

            Dorvovik_Core.CorePlugin.AyarEkle("Kirmizi Can Barlari", "Mod Aktif", "Bakilan veya vurulan hedef ve kaynaklarin canini gosterir.", ModAktif);
            Dorvovik_Core.CorePlugin.AyarEkle("Kirmizi Can Barlari", "Kaynak Barlari", "Agac, tomruk ve madenlerin can barini gosterir.", KaynakBarlariAktif);
            Dorvovik_Core.CorePlugin.AyarEkle("Kirmizi Can Barlari", "Hedef Ismi Goster", "Barin ustunde yaratik veya kaynagin adini yazar.", IsimGoster);
            Dorvovik_Core.CorePlugin.AyarEkle("Kirmizi Can Barlari", "Yaratik Mesafesi (m)", "Dusman ve hayvan barlarinin gorunme mesafesi (10m - 50m).", GorusMesafesi, 10, 50);
            Dorvovik_Core.CorePlugin.AyarEkle("Kirmizi Can Barlari", "Agac/Maden Mesafesi (m)", "Agac ve maden barlarinin gorunme mesafesi (3m - 15m).", KaynakMesafesi, 3, 15);

            // PatchAll with a type only processes the patch attributes on this class.
            new Harmony(ModGUID).PatchAll(typeof(RedHealthBarsPlugin));
        }

        /// <summary>
        /// Runs after EnemyHud.UpdateHuds and switches off the GUI object of each non-player,
        /// non-boss character HUD, so only the custom bars show for them. Boss HUDs stay visible.
        /// </summary>
        [HarmonyPatch(typeof(EnemyHud), "UpdateHuds")]
        [HarmonyPostfix]
        private static void VarsayilanBarlariGizle(EnemyHud __instance)
        {
            if (!ModAktif.Value || __instance == null) return;
            // m_huds is read by reflection on every call. If the field or its dictionary is
            // missing, the method quietly does nothing.
            FieldInfo fieldInfo = AccessTools.Field(typeof(EnemyHud), "m_huds");
            if (fieldInfo == null) return;
            if (!(fieldInfo.GetValue(__instance) is System.Collections.IDictionary hudsDict)) return;
            foreach (System.Collections.DictionaryEntry entry in hudsDict)
            {
                Character chara = entry.Key as Character;
                if (chara == null || chara.IsPlayer() || chara.IsBoss()) continue;
                object hudObj = entry.Value;
                if (hudObj == null) continue;
                // The HUD entry type is looked up from the runtime value because the dictionary is
                // walked untyped.
                FieldInfo guiField = AccessTools.Field(hudObj.GetType(), "m_gui");
                GameObject guiGo = guiField?.GetValue(hudObj) as GameObject;
                // Checking activeSelf first avoids calling SetActive on objects that are already
                // hidden.
                if (guiGo != null && guiGo.activeSelf)
                {
                    guiGo.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The five damage postfixes share one pattern. They record the hit target with the total
        /// damage from HitData, or 0 when hit is null, and give it a 3-second display window, much
        /// longer than the 0.35-second hover refresh.
        /// </summary>
        [HarmonyPatch(typeof(TreeBase), "Damage")]
        [HarmonyPostfix]
        private static void AgacHasar(TreeBase __instance, HitData hit)
        {
            if (!ModAktif.Value || !KaynakBarlariAktif.Value || __instance == null) return;
            float hasar = hit != null ? hit.GetTotalDamage() : 0f;
            Vector3 merkez = SabitMerkezBul(__instance, null);
            // m_health on the instance is passed as the bar maximum. The displayed current value
            // comes from the ZDO or from the damage cache.
            KaynakKaydet(__instance, __instance.GetComponent<ZNetView>(), TurkceIsim(__instance.name), merkez, __instance.m_health, hasar, 3.0f);
        }

        [HarmonyPatch(typeof(TreeLog), "Damage")]
        [HarmonyPostfix]
        private static void TomrukHasar(TreeLog __instance, HitData hit)
        {
            if (!ModAktif.Value || !KaynakBarlariAktif.Value || __instance == null) return;
            float hasar = hit != null ? hit.GetTotalDamage() : 0f;
            Vector3 merkez = SabitMerkezBul(__instance, null);
            KaynakKaydet(__instance, __instance.GetComponent<ZNetView>(), TurkceIsim(__instance.name), merkez, __instance.m_health, hasar, 3.0f);
        }

        [HarmonyPatch(typeof(Destructible), "Damage")]
        [HarmonyPostfix]
        private static void KayaHasar(Destructible __instance, HitData hit)
        {
            if (!ModAktif.Value || !KaynakBarlariAktif.Value || __instance == null) return;
            float hasar = hit != null ? hit.GetTotalDamage() : 0f;
            Vector3 merkez = SabitMerkezBul(__instance, null);
            KaynakKaydet(__instance, __instance.GetComponent<ZNetView>(), TurkceIsim(__instance.name), merkez, __instance.m_health, hasar, 3.0f);
        }

        [HarmonyPatch(typeof(MineRock), "Damage")]
        [HarmonyPostfix]
        private static void MadenHasar(MineRock __instance, HitData hit)
        {
            if (!ModAktif.Value || !KaynakBarlariAktif.Value || __instance == null) return;
            float hasar = hit != null ? hit.GetTotalDamage() : 0f;
            Vector3 merkez = SabitMerkezBul(__instance, null);
            KaynakKaydet(__instance, __instance.GetComponent<ZNetView>(), TurkceIsim(__instance.name), merkez, __instance.m_health, hasar, 3.0f);
        }

        /// <summary>
        /// MineRock5 is damaged per area, so hitAreaIndex is passed on and each area gets its own
        /// entry and bar.
        /// </summary>
        [HarmonyPatch(typeof(MineRock5), "DamageArea")]
        [HarmonyPostfix]
        private static void BuyukMadenHasar(MineRock5 __instance, int hitAreaIndex, HitData hit)
        {
            if (!ModAktif.Value || !KaynakBarlariAktif.Value || __instance == null) return;
            float hasar = hit != null ? hit.GetTotalDamage() : 0f;
            // The bar sits 0.45 m above the actual hit point when one is known, because a single
            // pivot would not match the struck area. A zero m_point is treated as "no point" and
            // falls back to SabitMerkezBul.
            Vector3 merkez = (hit != null && hit.m_point != Vector3.zero) ? hit.m_point + Vector3.up * 0.45f : SabitMerkezBul(__instance, null);
            KaynakKaydet(__instance, __instance.GetComponent<ZNetView>(), TurkceIsim(__instance.name), merkez, __instance.m_health, hasar, 3.0f, hitAreaIndex);
        }

        /// <summary>
        /// Picks the world anchor for a resource bar. Trees use a fixed 1.65 m above the pivot.
        /// Anything else sits just above its collider, using the struck collider if given or else
        /// the first child collider. With no collider, it uses 0.9 m above the pivot.
        /// </summary>
        private static Vector3 SabitMerkezBul(Component comp, Collider vurulanCollider)
        {
            if (comp is TreeBase) return comp.transform.position + Vector3.up * 1.65f;
            Collider collider = vurulanCollider != null ? vurulanCollider : comp.GetComponentInChildren<Collider>();
            if (collider != null)
            {
                Vector3 boundsCenter = collider.bounds.center;
                // Takes whichever is higher: 0.35 above the bounds centre or 0.25 above the top.
                // Example: centre y 2.0 and max y 3.0 give max(2.35, 3.25) = 3.25, so tall objects
                // get the bar over their top.
                float merkezY = Mathf.Max(boundsCenter.y + 0.35f, collider.bounds.max.y + 0.25f);
                return new Vector3(boundsCenter.x, merkezY, boundsCenter.z);
            }
            return comp.transform.position + Vector3.up * 0.9f;
        }

        /// <summary>
        /// Maps a prefab name to a fixed display label by case-insensitive substring tests, and the
        /// first match wins. The order therefore matters: a name with both "pine" and "log" gets
        /// the pine log label, and the tree species are tested before "stub" and "rock".
        /// </summary>
        private static string TurkceIsim(string hamAd)
        {
            // Null or empty names get a generic label instead of an empty bar title.
            if (string.IsNullOrEmpty(hamAd)) return "Kaynak";
            string ad = hamAd.ToLower();
            if (ad.Contains("beech")) return ad.Contains("log") ? "Kayın Tomruğu" : "Kayın Ağacı";
            if (ad.Contains("birch")) return ad.Contains("log") ? "Huş Tomruğu" : "Huş Ağacı";
            if (ad.Contains("oak")) return ad.Contains("log") ? "Meşe Tomruğu" : "Meşe Ağacı";
            if (ad.Contains("pine")) return ad.Contains("log") ? "Çam Tomruğu" : "Çam Ağacı";
            if (ad.Contains("fir")) return ad.Contains("log") ? "Köknar Tomruğu" : "Köknar Ağacı";
            if (ad.Contains("ancient")) return "Kadim Ağaç";
            if (ad.Contains("yggdrasil")) return "Yggdrasil Dalı";
            if (ad.Contains("stub")) return "Ağaç Kütüğü";
            if (ad.Contains("copper")) return "Bakır Yatağı";
            if (ad.Contains("tin")) return "Kalay Yatağı";
            if (ad.Contains("silver")) return "Gümüş Damarı";
            if (ad.Contains("mudpile") || ad.Contains("scrap")) return "Hurda Yığını";
            if (ad.Contains("obsidian")) return "Obsidiyen";
            if (ad.Contains("flint")) return "Çakmaktaşı";
            if (ad.Contains("rock") || ad.Contains("stone")) return "Kaya";
            if (ad.Contains("bush") || ad.Contains("shrub")) return "Çalı";
            // Fallback cleanup. Example: "big_cart(Clone)" becomes "big_cart", then "big cart",
            // and is capitalised to "Big cart" below.
            string temiz = hamAd.Replace("(Clone)", "").Replace("_frac", "").Replace("$", "").Replace("_", " ").Trim();
            // Strings of length 0 or 1 are returned as they are.
            if (temiz.Length > 1) temiz = char.ToUpper(temiz[0]) + temiz.Substring(1);
            return temiz;
        }

        /// <summary>
        /// Creates or refreshes a resource entry. Damage lowers the cached health, and the lifetime
        /// only ever grows. Nothing is recorded when the target has no valid ZNetView, because
        /// health is read from its ZDO later.
        /// </summary>
        private static void KaynakKaydet(Component hedef, ZNetView nv, string ad, Vector3 sabitMerkez, float maks, float vurulanHasar, float kalmaSuresi, int bolgeIndex = -1)
        {
            if (nv == null || !nv.IsValid()) return;
            int id = hedef.GetInstanceID();
            // Linear search over the list. The pair (instance id, bolgeIndex) identifies an entry,
            // so repeated calls never add duplicates.
            KaynakCan mevcut = kaynaklar.Find(k => k.id == id && k.bolgeIndex == bolgeIndex);
            if (mevcut == null)
            {
                mevcut = new KaynakCan
                {
                    id = id,
                    hedef = hedef,
                    nv = nv,
                    ad = ad,
                    merkezNokta = sabitMerkez,
                    maks = Mathf.Max(1f, maks),
                    sonBilinenCan = Mathf.Max(1f, maks),
                    bolgeIndex = bolgeIndex
                };
                kaynaklar.Add(mevcut);
            }
            else
            {
                // For an existing entry, only MineRock5 areas move their anchor, following the
                // latest hit point. Other objects keep their first anchor so the bar does not jump
                // between hovers.
                if (bolgeIndex >= 0 && sabitMerkez != Vector3.zero)
                {
                    mevcut.merkezNokta = sabitMerkez;
                }
            }

            if (vurulanHasar > 0f)
            {
                // Local estimate, floored at 0. It matters when the ZDO has no positive health
                // value to read.
                mevcut.sonBilinenCan = Mathf.Max(0f, mevcut.sonBilinenCan - vurulanHasar);
            }

            // Keeps the later expiry. Example: a hit at t=10 sets 13, and a hover at t=11 would
            // give 11.35, so 13 stays and a short hover refresh never cuts a hit's display time.
            float sonSure = Time.time + kalmaSuresi;
            if (sonSure > mevcut.zaman) mevcut.zaman = sonSure;
        }

        /// <summary>
        /// Returns the health to display. A value of 0 or less makes OnGUI drop the entry.
        /// </summary>
        private static float GercekCanOku(KaynakCan k)
        {
            // An invalid network view reports 0 so the caller removes the entry.
            if (k.nv == null || !k.nv.IsValid()) return 0f;
            ZDO zdo = k.nv.GetZDO();
            if (zdo == null) return k.sonBilinenCan;

            // MineRock5 areas store health under a per-area key, for example "health2" for area 2.
            // The cached value is used as the default but is not updated from it.
            if (k.hedef is MineRock5 && k.bolgeIndex >= 0)
            {
                string key = "health" + k.bolgeIndex;
                return zdo.GetFloat(key, k.sonBilinenCan);
            }

            // -1 as the default marks "not set". Only a positive stored value replaces the cache.
            // Zero or missing falls back to the cached estimate.
            float zdoCan = zdo.GetFloat(ZDOVars.s_health, -1f);
            if (zdoCan > 0f)
            {
                k.sonBilinenCan = zdoCan;
                return zdoCan;
            }
            return k.sonBilinenCan;
        }

        /// <summary>
        /// Lazily builds the textures and GUI styles once. It is called from OnGUI because it reads
        /// GUI.skin, which Unity only allows inside OnGUI.
        /// </summary>
        private static void DokulariHazirla()
        {
            // The gradient texture doubles as the "already built" flag, since all of these are
            // created together.
            if (gradyanKirmiziDoku != null) return;

            gradyanKirmiziDoku = new Texture2D(1, 12);
            for (int y = 0; y < 12; y++)
            {
                // t runs from 0 at row 0 to 1 at row 11, so the 12 rows blend from the darker red
                // to the brighter red across the bar height.
                float t = y / 11f;
                Color renk = Color.Lerp(new Color(0.52f, 0.04f, 0.05f, 0.94f), new Color(0.92f, 0.16f, 0.16f, 0.96f), t);
                gradyanKirmiziDoku.SetPixel(0, y, renk);
            }
            gradyanKirmiziDoku.Apply();

            arkaPlanDoku = new Texture2D(1, 1);
            arkaPlanDoku.SetPixel(0, 0, new Color(0.04f, 0.04f, 0.05f, 0.78f));
            arkaPlanDoku.Apply();

            inceCerceveDoku = new Texture2D(1, 1);
            inceCerceveDoku.SetPixel(0, 0, new Color(0.18f, 0.15f, 0.14f, 0.92f));
            inceCerceveDoku.Apply();

            parlamaDoku = new Texture2D(1, 1);
            parlamaDoku.SetPixel(0, 0, new Color(1f, 0.75f, 0.75f, 0.30f));
            parlamaDoku.Apply();

            canYaziStil = new GUIStyle(GUI.skin.label) { fontSize = 10, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
            canYaziStil.normal.textColor = new Color(0.98f, 0.98f, 0.98f, 0.96f);

            isimYaziStil = new GUIStyle(GUI.skin.label) { fontSize = 11, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
            isimYaziStil.normal.textColor = new Color(0.96f, 0.90f, 0.78f, 0.96f);

            // Copies of the name style keep the same font and alignment. Only the colour differs,
            // for the 1-pixel drop shadow and the star row.
            golgeYaziStil = new GUIStyle(isimYaziStil);
            golgeYaziStil.normal.textColor = new Color(0f, 0f, 0f, 0.88f);

            yildizYaziStil = new GUIStyle(isimYaziStil) { fontSize = 12 };
            yildizYaziStil.normal.textColor = new Color(1f, 0.84f, 0.22f, 0.98f);
        }

        /// <summary>
        /// Registers a resource for a hovered or ray-hit object and reports whether anything was
        /// registered. The component types are tried on the object and its parents in a fixed
        /// order. It records no damage and a 0.35 s lifetime, so the bar lasts only while OnGUI
        /// keeps refreshing it each frame.
        /// </summary>
        private static bool NesneKaynakKontrol(GameObject obj, Collider col, Vector3 hitPoint)
        {
            if (obj == null) return false;

            TreeBase tb = obj.GetComponentInParent<TreeBase>();
            if (tb != null)
            {
                KaynakKaydet(tb, tb.GetComponent<ZNetView>(), TurkceIsim(tb.name), SabitMerkezBul(tb, col), tb.m_health, 0f, 0.35f);
                return true;
            }

            TreeLog tl = obj.GetComponentInParent<TreeLog>();
            if (tl != null)
            {
                KaynakKaydet(tl, tl.GetComponent<ZNetView>(), TurkceIsim(tl.name), SabitMerkezBul(tl, col), tl.m_health, 0f, 0.35f);
                return true;
            }

            MineRock5 mr5 = obj.GetComponentInParent<MineRock5>();
            if (mr5 != null)
            {
                // Area index stays -1 when there is no collider or the private GetAreaIndex method
                // is not found. The entry then covers the whole MineRock5.
                int idx = -1;
                if (col != null)
                {
                    MethodInfo am = AccessTools.Method(typeof(MineRock5), "GetAreaIndex");
                    if (am != null)
                    {
                        idx = (int)am.Invoke(mr5, new object[] { col });
                    }
                }
                // A zero hitPoint is what the hover path passes, so it falls back to the
                // collider-based anchor.
                Vector3 merkez = hitPoint != Vector3.zero ? hitPoint + Vector3.up * 0.45f : SabitMerkezBul(mr5, col);
                KaynakKaydet(mr5, mr5.GetComponent<ZNetView>(), TurkceIsim(mr5.name), merkez, mr5.m_health, 0f, 0.35f, idx);
                return true;
            }

            MineRock mr = obj.GetComponentInParent<MineRock>();
            if (mr != null)
            {
                KaynakKaydet(mr, mr.GetComponent<ZNetView>(), TurkceIsim(mr.name), SabitMerkezBul(mr, col), mr.m_health, 0f, 0.35f);
                return true;
            }

            Destructible dst = obj.GetComponentInParent<Destructible>();
            if (dst != null)
            {
                KaynakKaydet(dst, dst.GetComponent<ZNetView>(), TurkceIsim(dst.name), SabitMerkezBul(dst, col), dst.m_health, 0f, 0.35f);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Per-frame flow: refresh the hovered resource, cast a ray from screen centre to find a
        /// target creature or resource, draw bars for creatures in range, then draw and prune the
        /// stored resource entries.
        /// </summary>
        private void OnGUI()
        {
            if (!ModAktif.Value || Player.m_localPlayer == null || Hud.instance == null) return;
            Camera cam = Camera.main;
            if (cam == null) return;
            DokulariHazirla();

            float gorusMesafesi = GorusMesafesi.Value;
            float kaynakMesafesi = KaynakMesafesi.Value;
            Vector3 oyuncuPos = Player.m_localPlayer.transform.position;

            if (KaynakBarlariAktif.Value)
            {
                GameObject hoverObj = Player.m_localPlayer.GetHoverObject();
                if (hoverObj != null)
                {
                    // Vector3.zero is passed as the hit point because the hover object carries no
                    // hit position.
                    NesneKaynakKontrol(hoverObj, hoverObj.GetComponentInChildren<Collider>(), Vector3.zero);
                }
            }

            Character hedefYaratik = null;
            Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
            // Triggers are included via QueryTriggerInteraction.Collide. RaycastAll returns hits
            // in no guaranteed order, hence the sort by distance below.
            RaycastHit[] hits = Physics.RaycastAll(ray, gorusMesafesi + 8f, HedefKatmanMaskesi, QueryTriggerInteraction.Collide);
            Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

            for (int i = 0; i < hits.Length; i++)
            {
                Collider col = hits[i].collider;
                if (col == null) continue;

                Character yaratik = col.GetComponentInParent<Character>();
                if (yaratik != null)
                {
                    // The ray can start inside the local player's colliders, so those hits are
                    // skipped rather than treated as the target.
                    if (yaratik == Player.m_localPlayer) continue;
                    if (Vector3.Distance(oyuncuPos, yaratik.transform.position) <= gorusMesafesi)
                        hedefYaratik = yaratik;
                    // The nearest character ends the scan even when it is beyond gorusMesafesi. In
                    // that case it is not set as the target, and nothing behind it is checked.
                    break;
                }
                else if (KaynakBarlariAktif.Value && Vector3.Distance(oyuncuPos, hits[i].point) <= kaynakMesafesi)
                {
                    // Resource hits are only considered within kaynakMesafesi of the player. The
                    // first one that registers stops the scan, so only the nearest resource along
                    // the ray is refreshed.
                    if (NesneKaynakKontrol(col.gameObject, col, hits[i].point))
                        break;
                }
            }

            Character oyuncununBaktigiYaratik = Player.m_localPlayer.GetHoverCreature();

            Character[] yaraticilar = Character.GetAllCharacters().ToArray();
            for (int i = 0; i < yaraticilar.Length; i++)
            {
                Character y = yaraticilar[i];
                if (y == null || y.IsPlayer() || y.IsDead()) continue;
                float mesafe = Vector3.Distance(oyuncuPos, y.transform.position);
                if (mesafe <= gorusMesafesi)
                {
                    float m = y.GetHealth();
                    float mx = y.GetMaxHealth();
                    // Full-health creatures are skipped unless hovered or targeted by the ray, so
                    // only damaged or focused creatures show a bar.
                    if (m >= mx && oyuncununBaktigiYaratik != y && hedefYaratik != y) continue;

                    string isim = y.GetHoverName();
                    Vector3 barTepesi = y.GetTopPoint() + Vector3.up * 0.42f;
                    // Star count is level minus one, floored at 0. Example: level 3 gives 2 stars,
                    // and level 1 gives none.
                    BarCiz(cam, barTepesi, m, mx, isim, y.IsBoss(), Mathf.Max(0, y.GetLevel() - 1));
                }
            }

            if (KaynakBarlariAktif.Value)
            {
                // Iterates backwards so RemoveAt does not skip the next entry.
                for (int i = kaynaklar.Count - 1; i >= 0; i--)
                {
                    KaynakCan k = kaynaklar[i];
                    if (k.hedef == null || k.nv == null || !k.nv.IsValid() || Time.time > k.zaman)
                    {
                        kaynaklar.RemoveAt(i);
                        continue;
                    }

                    float mesafe = Vector3.Distance(oyuncuPos, k.merkezNokta);
                    // Entries out of range are not drawn but are kept until they expire.
                    if (mesafe <= kaynakMesafesi + 4f)
                    {
                        float mevcut = GercekCanOku(k);
                        if (mevcut <= 0f)
                        {
                            kaynaklar.RemoveAt(i);
                        }
                        else
                        {
                            BarCiz(cam, k.merkezNokta, mevcut, k.maks, k.ad, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws one bar centred above a world point, with an optional name and star row and a
        /// "current / max" label. Bosses get a wider, taller bar.
        /// </summary>
        private static void BarCiz(Camera cam, Vector3 pos, float mevcut, float maks, string isim, bool bossMu, int yildizSayisi = 0)
        {
            Vector3 ekran = cam.WorldToScreenPoint(pos);
            // A z of 0 or less means the point is behind the camera, where the projected x and y
            // would be mirrored.
            if (ekran.z <= 0f) return;

            float genislik = bossMu ? 142f : 106f;
            float yukseklik = bossMu ? 13f : 11f;

            float x = Mathf.Round(ekran.x - (genislik / 2f));
            // Screen y grows upward but GUI y grows downward, so it is flipped and raised 10 px.
            // Example: height 1080 and ekran.y 600 give y = 470. With ekran.x 960 and width 106, x
            // = 907.
            float y = Mathf.Round(Screen.height - ekran.y - 10f);

            // Example: 45 of 120 gives 0.375, so the fill is 39.75 px of a 106 px bar. Overheal is
            // clamped to a full bar.
            float oran = Mathf.Clamp01(mevcut / Mathf.Max(1f, maks));

            bool isimVarMi = IsimGoster.Value && !string.IsNullOrEmpty(isim);
            if (isimVarMi)
            {
                // The shadow is drawn first, 1 px right and down, so the coloured text lands on
                // top of it.
                GUI.Label(new Rect(x - 24f, y - 16f, genislik + 50f, 16f), isim, golgeYaziStil);
                GUI.Label(new Rect(x - 25f, y - 17f, genislik + 50f, 16f), isim, isimYaziStil);
            }

            if (yildizSayisi > 0)
            {
                string yildizlar = new string('★', yildizSayisi);
                // The star row sits one line above the name when the name is shown, and directly
                // above the bar otherwise.
                float yildizY = isimVarMi ? (y - 31f) : (y - 17f);
                GUI.Label(new Rect(x - 24f, yildizY + 1f, genislik + 50f, 16f), yildizlar, golgeYaziStil);
                GUI.Label(new Rect(x - 25f, yildizY, genislik + 50f, 16f), yildizlar, yildizYaziStil);
            }

            // The border texture is drawn 1 px larger on every side, and the background then
            // covers its interior.
            GUI.DrawTexture(new Rect(x - 1f, y - 1f, genislik + 2f, yukseklik + 2f), inceCerceveDoku);
            GUI.DrawTexture(new Rect(x, y, genislik, yukseklik), arkaPlanDoku);

            float doluGenislik = genislik * oran;
            // A zero ratio draws only the empty background, skipping the fill and the 1 px
            // highlight strip along its top edge.
            if (doluGenislik > 0f)
            {
                GUI.DrawTexture(new Rect(x, y, doluGenislik, yukseklik), gradyanKirmiziDoku);
                GUI.DrawTexture(new Rect(x, y, doluGenislik, 1f), parlamaDoku);
            }

            // Both numbers are rounded up, so 44.2 shows as 45 and a creature with any health left
            // never reads 0.
            string metin = string.Format("{0} / {1}", Mathf.CeilToInt(mevcut), Mathf.CeilToInt(maks));
            GUI.Label(new Rect(x + 1f, y - 2f, genislik, yukseklik + 4f), metin, golgeYaziStil);
            GUI.Label(new Rect(x, y - 3f, genislik, yukseklik + 4f), metin, canYaziStil);
        }
    }
}
