using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using MelleTra;
using Xunit;

namespace Suite.Tests
{
    public class MelleTraTests
    {
        static readonly Assembly Tool = typeof(ULFlashcard).Assembly;
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        /// <summary>Shuffling the stored cards gives an order holding each card once; sorting by it keeps that order.</summary>
        [Fact]
        public void ShuffleOrdersEachCardOnce()
        {
            var cards = new ObservableCollection<ULFlashcard>();
            for (int i = 0; i < 6; i++)
            {
                cards.Add(new ULFlashcard("g", "word" + i, "mot" + i, true, i, "English-French Cards", "kULEnglish", "kULFrench"));
            }
            // The stored cards are set in place of the data file, which AltaLor (WPF) would locate.
            FieldInfo stored = Tool.GetType("MelleTra.FlashcardsData").GetField("ocCards", Hidden);
            stored.SetValue(null, cards);
            try
            {
                object shuffle = Activator.CreateInstance(Tool.GetType("MelleTra.ShuffleSortCards"));
                var order = (List<ULFlashcard>)shuffle.GetType().GetField("shuffledCards", Hidden).GetValue(shuffle);
                var sorted = new ArrayList(cards);
                sorted.Sort((IComparer)shuffle);
                Assert.Equal(order, sorted.Cast<ULFlashcard>());
            }
            finally
            {
                stored.SetValue(null, null);
            }
        }

        /// <summary>A cards file saved by another MelleTra version names that version in its list type, and still loads.</summary>
        [Fact]
        public void CardsFileOfAnotherVersionLoads()
        {
            var binder = (SerializationBinder)Activator.CreateInstance(Tool.GetType("MelleTra.FlashcardsData+FlashcardsBinder"), true);
            Type list = binder.BindToType("mscorlib",
                "System.Collections.Generic.List`1[[MelleTra.ULFlashcard, MelleTra, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null]]");
            Assert.Equal(typeof(List<ULFlashcard>), list);
        }
    }
}
