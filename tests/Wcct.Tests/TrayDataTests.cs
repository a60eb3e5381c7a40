/*
 * Checks TrayDataProvider. Collections added to Activities appear after the provider's own
 * activities, and their changes are raised through Activities. Indications raise a change on add
 * and on remove. ShowBalloonTip passes its four arguments on through BalloonTipChanged.
 * IndicationsTipFormatter lists each indication as content and then title, sorted by title. xUnit
 * builds a new class instance for each test, so every test gets an empty provider.
 */
using System;
using System.Collections.Generic;

using Wcct.Infrastructure;
using Wcct.Services;
using Wcct.Tray;
using Xunit;

namespace Wcct.Tests
{
    public class TrayDataTests
    {
        private readonly TrayDataProvider _provider = new TrayDataProvider();

        [Fact]
        public void MergedCollectionsShowAsOneAndRaiseChanges()
        {
            int changes = 0;
            _provider.Activities.CollectionChanged += (s, e) => changes++;
            MergedSpecializedObservableCollection<object> module = new MergedSpecializedObservableCollection<object>();
            _provider.AddActivityCollection(module);
            _provider.AddActivity("own");

            module.Add("module's");

            // One change is counted for each step: adding the module collection, adding "own", and
            // the module's own Add.
            Assert.Equal(3, changes);
            // "own" is listed before "module's" even though the module collection was added first.
            Assert.Equal(new object[] { "own", "module's" }, _provider.Activities);
            Assert.True(_provider.RemoveActivityCollection(module));
            // A second removal finds nothing and returns false.
            Assert.False(_provider.RemoveActivityCollection(module));
            Assert.Equal(new object[] { "own" }, _provider.Activities);
        }

        [Fact]
        public void IndicationChangesAreRaised()
        {
            int changes = 0;
            _provider.Indications.CollectionChanged += (s, e) => changes++;
            Indication indication = new Indication { Category = IndicationCategory.Warning, Content = "Weak signal" };

            _provider.AddIndication(indication);
            Assert.Single(_provider.Indications);
            Assert.True(_provider.RemoveIndication(indication));

            // One change for the add and one for the remove.
            Assert.Equal(2, changes);
            Assert.Empty(_provider.Indications);
        }

        [Fact]
        public void ShowBalloonTipRaisesTheTip()
        {
            BalloonTip tip = null;
            _provider.BalloonTipChanged += (s, e) => tip = e.Tip;

            _provider.ShowBalloonTip(3000, "Title", "Text", 2);

            // Packing the four values into arrays checks them all in a single assertion.
            Assert.Equal(new object[] { 3000, "Title", "Text", 2 }, new object[] { tip.Timeout, tip.Title, tip.Text, tip.Icon });
        }

        [Fact]
        public void ShortTipListsContentThenTitleOrderedByTitle()
        {
            _provider.AddIndication(new Indication { Title = "B", Content = "Second" });
            _provider.AddIndication(new Indication { Title = "A", Content = "First" });

            string tip = IndicationsTipFormatter.Format(_provider.Indications);

            string newLine = Environment.NewLine;
            // "A" comes first although it was added second. Each entry is its content, a line
            // break and its title, and entries are separated by a blank line.
            Assert.Equal("First" + newLine + "A" + newLine + newLine + "Second" + newLine + "B", tip);
        }
    }
}
