// Stand-in for the maker's core mod (com.dorvovik.core), which cannot be had here: its settings
// menu, kept as a list that a host can show and change as a user would.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace Dorvovik_Core
{
    public class Ayar
    {
        public string Bolum;
        public string Baslik;
        public string Aciklama;
        public ConfigEntryBase Girdi;
        public int Min;
        public int Maks;

        public object Deger
        {
            get { return Girdi.BoxedValue; }
            // The menu's slider cannot leave the range the setting was registered with.
            set { Girdi.BoxedValue = value is int sayi ? Math.Clamp(sayi, Min, Maks) : value; }
        }
    }

    public static class CorePlugin
    {
        public static readonly List<Ayar> Ayarlar = new List<Ayar>();

        public static void AyarEkle(string bolum, string baslik, string aciklama, ConfigEntry<bool> girdi)
        {
            Ayarlar.Add(new Ayar { Bolum = bolum, Baslik = baslik, Aciklama = aciklama, Girdi = girdi });
        }

        public static void AyarEkle(string bolum, string baslik, string aciklama, ConfigEntry<int> girdi, int min, int maks)
        {
            Ayarlar.Add(new Ayar { Bolum = bolum, Baslik = baslik, Aciklama = aciklama, Girdi = girdi, Min = min, Maks = maks });
        }
    }
}
