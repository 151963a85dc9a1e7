/*
 * Drives the shipped menus through GameData with simulated mouse frames and clicks. It checks
 * which interfaces show, list selections, settings written to disk, campaign briefings, hover
 * drawing and the layout defaults. Each test gets its own GameData and so its own copy of the data
 * in a temporary folder, which Dispose deletes. InterfaceHandler's lists are static, which is why
 * GameData clears and reloads them and the assembly runs no tests in parallel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using Game.BO;
using Game.Handlers;
using MTV3D65;
using Xunit;

namespace Outpost3D.Tests
{
    /// <summary>
    /// The menus as shipped, on an 800 by 600 screen. Coordinates come from the layout in
    /// GIS\Menus.gis: the main panel (320 by 440) is centred, so it spans x 240-560, y 80-520.
    /// </summary>
    public class InterfaceTests : IDisposable
    {
        private readonly GameData _game = new GameData();

        public void Dispose()
        {
            _game.Dispose();
        }

        [Fact]
        public void EveryInterfaceDrawsAndTheBriefingIsWrappedToItsBox()
        {
            // Showing every interface makes one Draw2D and DrawText pass cover them all, wrapping
            // included.
            foreach (InterfaceBO window in InterfaceHandler.LstInterfaces)
                window.Visible = true;
            TextBoxBO briefing = InterfaceHandler.GetTextBoxById("txtBriefing");
            briefing.Text = string.Join(" ", Enumerable.Repeat("word", 60));

            GISS.Draw2D(_game.Core, _game.Input, _game.Textures, _game.Screen);
            GISS.DrawText(_game.Core, _game.Screen);

            Assert.True(briefing.TextIsWrapped);
            string[] lines = briefing.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.True(lines.Length > 1);
            float width = 0, height = 0;
            foreach (string line in lines)
            {
                // Each line is measured in the textbox style's font without trailing spaces, so a
                // space left at a break does not count against the box width.
                _game.Core.ScreenText.TextureFont_GetTextSize(line.TrimEnd(), InterfaceHandler.GetStyleByName("textbox").Font.ID, ref width, ref height);
                Assert.True(width <= briefing.Width);
            }
        }

        [Fact]
        public void ButtonsShowAndHideInterfacesOncePerPressAndQuitEndsTheGame()
        {
            // Holding the button over Tutorials (y 200-230) fires it on the press itself and sets
            // B1Pressed.
            _game.Frame(400, 215, true);
            Assert.False(_game.Visible("1"));
            Assert.True(_game.Visible("2"));
            Assert.True(_game.Input.B1Pressed);

            // Still held: the Back button now under the cursor (the tutorial panel spans y
            // 150-450) does not fire on the same press.
            _game.Frame(400, 415, true);
            Assert.True(_game.Visible("2"));
            // The release clears B1Pressed in GameData.Mouse, so the next press can fire again.
            _game.Frame(400, 415, false);

            _game.Click(400, 415);
            Assert.True(_game.Visible("1"));
            // The button at y 475 ends the game through GameState rather than switching panels.
            _game.Click(400, 475);
            Assert.False(_game.State.GameIsRunning);
        }

        [Fact]
        public void OptionsShowToggleBoundAndSaveTheSettings()
        {
            // These are set before the options panel opens, so the label read at 390 shows they
            // are copied into the panel when it is shown.
            _game.Settings.GameSpeed = 8;
            _game.Settings.Volume = 1;
            _game.Click(400, 350);
            Assert.True(_game.Visible("5"));
            Assert.True(InterfaceHandler.GetCheckBoxById("chkUnitShadows").Selected);
            Assert.Equal("Game speed: 8", InterfaceHandler.GetLabelById("lblgamespeed").Text);

            _game.Click(300, 155);
            // Four presses from 8 stop at 10, so the speed is capped there.
            for (int i = 0; i < 4; i++)
                _game.Click(540, 285);
            // Three presses from 1 stop at 0, the lower bound.
            for (int i = 0; i < 3; i++)
                _game.Click(490, 365);
            Assert.False(InterfaceHandler.GetCheckBoxById("chkUnitShadows").Selected);
            Assert.Equal("Game speed: 10", InterfaceHandler.GetLabelById("lblgamespeed").Text);
            Assert.Equal("Volume: 0", InterfaceHandler.GetLabelById("lblvolume").Text);

            _game.Click(400, 425);
            Assert.True(_game.Visible("1"));
            // A fresh GameSettingsBO on the same folder reads Settings.xml again, so these values
            // can only have come from the save done by the button at y 425.
            GameSettingsBO reread = new GameSettingsBO(_game.Path);
            Assert.True(reread.Load());
            Assert.False(reread.UnitShadows);
            Assert.Equal(10, reread.GameSpeed);
            Assert.Equal(0, reread.Volume);
        }

        [Fact]
        public void ListsAreFilledFromTheModFileAndSelectAddAndClear()
        {
            Assert.Equal(new[] { "Tutorial1.xml", "Tutorial2.xml" }, InterfaceHandler.GetListById("lstTutorials").LstItems.Select(i => i.Value));
            Assert.Equal(new[] { "Open Plains", "Canyon" }, InterfaceHandler.GetListById("lstColonyGames").LstItems.Select(i => i.Text));

            // The colony games panel (420 by 380) spans x 190-610, y 110-490; its notes list starts at y 250.
            ListBO notes = InterfaceHandler.GetListById("lstNotes");
            InterfaceHandler.GetInterfaceById("1").Visible = false;
            InterfaceHandler.GetInterfaceById("4").Visible = true;
            // Frame checks events before it draws, so this idle frame gives the newly shown panel
            // a draw pass before the first click is checked.
            _game.Frame(0, 0, false);
            float row = _game.RowHeight();
            // Half a row below the list's top edge hits row 0 and one and a half rows hits row 1;
            // with a 16-pixel row these are y 259 and 275.
            _game.Click(300, (int)(251 + row * 0.5f));
            _game.Click(300, (int)(251 + row * 1.5f));
            // Both rows stay selected, so a click in this list toggles an item without clearing
            // the others.
            Assert.True(notes.LstItems.All(i => i.Selected));
            _game.Click(300, (int)(251 + row * 0.5f));
            Assert.False(notes.LstItems[0].Selected);

            _game.Click(300, 365);
            Assert.Equal("New note", notes.LstItems.Last().Text);
            // The add button appends after the two items already there.
            Assert.Equal(3, notes.LstItems.Count);
            _game.Click(500, 365);
            Assert.Empty(notes.LstItems);
        }

        [Fact]
        public void SingleSelectListKeepsOneItemAndStartsTheClickedTutorial()
        {
            ListBO tutorials = InterfaceHandler.GetListById("lstTutorials");
            tutorials.LstItems[0].Selected = true;
            _game.Click(400, 215);
            // The tutorial panel (420 by 300) spans y 150-450; its list starts at y 200.
            float row = _game.RowHeight();
            // The second row, holding Tutorial2.xml; the click also selects that tutorial and
            // starts it.
            _game.Click(300, (int)(201 + row * 1.5f));

            // Unlike the notes list, this list clears the item selected at 439 when another is
            // clicked.
            Assert.Equal(new[] { false, true }, tutorials.LstItems.Select(i => i.Selected));
            Assert.Equal("Tutorial2.xml", _game.Info.SelectedMap);
            Assert.False(_game.State.ShowMainMenu);
            Assert.DoesNotContain(InterfaceHandler.GetGroupById("menu"), i => i.Visible);
            Assert.True(_game.Visible("10"));
        }

        [Fact]
        public void CampaignChoosesColonyAndShowsItsMissionBriefingAndObjectives()
        {
            // Campaign button, y 245-275.
            _game.Click(400, 260);
            // The campaign panel (420 by 300) spans x 190-610, y 150-450.
            _game.Click(480, 205);
            // Hard's box, the 13 by 12 image at the start of its button (x 470, y 265).
            _game.Click(476, 271);
            // Colony 2 is now chosen, and its radio button has cleared rdoColony1.
            Assert.Equal(2, _game.Info.SelectedColonyID);
            Assert.Equal("hard", _game.Info.DifficultyLevel);
            Assert.False(InterfaceHandler.GetRadioButtonById("rdoColony1").Selected);

            _game.Click(400, 335);
            MissionBO mission = _game.Mods.CampaignHandler.GetCampaignByColony(2).GetMissionByNr(1);
            Assert.Equal("Mission: " + mission.MissionName, InterfaceHandler.GetLabelById("lblMission").Text);
            // Replaced, then word-wrapped when the frame drew it.
            string briefing = InterfaceHandler.GetTextBoxById("txtBriefing").Text;
            Assert.Contains(Environment.NewLine, briefing);
            // Removing the line breaks gives back the mission text exactly, so wrapping only
            // inserts breaks and drops no characters.
            Assert.Equal(mission.BriefingDescription, briefing.Replace(Environment.NewLine, ""));
            Assert.Equal(mission.LstObjectives.Select(o => o.Name), InterfaceHandler.GetListById("12130").LstItems.Select(i => i.Text));

            // Back, the North Colony and Briefing again: its own briefing, not the one shown before.
            _game.Click(400, 480);
            _game.Click(300, 205);
            _game.Click(400, 335);
            mission = _game.Mods.CampaignHandler.GetCampaignByColony(1).GetMissionByNr(1);
            // Compared with colony 1's mission, so the text box must hold only the briefing that
            // was just shown.
            Assert.Equal(mission.BriefingDescription, InterfaceHandler.GetTextBoxById("txtBriefing").Text.Replace(Environment.NewLine, ""));

            // Start mission, on the briefing panel (460 by 420, y 90-510).
            _game.Click(400, 430);
            // Starting the mission hands its file name on as the selected map and leaves the main
            // menu.
            Assert.Equal(mission.FileName, _game.Info.SelectedMap);
            Assert.False(_game.State.ShowMainMenu);
        }

        [Fact]
        public void AButtonUnderTheCursorIsDrawnInItsHoverStyle()
        {
            // Left of the text on Tutorials (y 200-230) and Campaign (y 245-275).
            _game.Frame(400, 215, false);
            // x 295 is on both buttons but left of their text, so the pixels compare the
            // backgrounds.
            Assert.NotEqual(DrawnColor(295, 205), DrawnColor(295, 250));
            _game.Frame(0, 0, false);
            Assert.Equal(DrawnColor(295, 250), DrawnColor(295, 205));
        }

        /// <summary>A pixel of the frame GISS drew, from the engine's back buffer.</summary>
        private Color DrawnColor(int x, int y)
        {
            const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Instance;
            // Reads non-public instance fields named Screen and Bitmap by reflection; if either is
            // missing, GetField returns null and the chain throws.
            object canvas = typeof(TVEngine).GetField("Screen", Internal).GetValue(_game.Core.TV);
            return ((Bitmap)canvas.GetType().GetField("Bitmap", Internal).GetValue(canvas)).GetPixel(x, y);
        }

        [Fact]
        public void LayoutFallbacksFullSizesListRowsAndItemEventsFromTheirOwnItem()
        {
            string folder = Path.Combine(_game.Path, "GIS", "Ingame Menu");
            // The file goes into the temporary copy, so the shipped data stays untouched; only
            // interfaces are reloaded below, and the styles already loaded stay.
            File.WriteAllText(Path.Combine(folder, "Test.gis"),
@"<GIS version=""1.0""><script id=""90"" name=""Test"" visible=""true"">
  <button id=""btnFallback"" style=""button""><alignment /><margin top=""10"" bottom=""0"" left=""10"" right=""0"" /><size width=""50"" height=""20"" />
    <events><onclick command=""Show"" parameter1=""interface"" parameter2=""91"" /></events></button>
  <button id=""btnWide"" style=""button""><alignment horizontal=""left"" vertical=""top"" /><margin top=""560"" bottom=""0"" left=""20"" right=""20"" /><size height=""20"" />
    <events><onclick command=""Show"" parameter1=""interface"" parameter2=""92"" /></events></button>
  <list id=""lstTest"" style=""list""><alignment horizontal=""left"" vertical=""top"" /><margin top=""300"" bottom=""0"" left=""600"" right=""0"" /><size width=""150"" height=""60"" />
    <items><item text=""one"" /><item text=""two""><events><onclick command=""Show"" parameter1=""interface"" parameter2=""93"" /></events></item></items></list>
  <panel id=""pnlTest"" style=""panel""><alignment horizontal=""left"" vertical=""top"" /><margin top=""400"" bottom=""0"" left=""100"" right=""0"" /><size width=""200"" height=""100"" /></panel>
  <button id=""btnFill"" style=""button"" parentpanelid=""pnlTest""><alignment horizontal=""left"" vertical=""top"" /><margin top=""10"" bottom=""10"" left=""10"" right=""0"" /><size width=""100"" />
    <events><onclick command=""Show"" parameter1=""interface"" parameter2=""94"" /></events></button>
  <textbox id=""txtWide"" style=""title"" hoverstyle=""title""><alignment horizontal=""left"" vertical=""top"" /><margin top=""100"" bottom=""0"" left=""100"" right=""100"" /><size height=""20"" /><text text=""one two three"" /></textbox>
</script><script id=""91"" name=""A"" visible=""false"" /><script id=""92"" name=""B"" visible=""false"" /><script id=""93"" name=""C"" visible=""false"" /><script id=""94"" name=""D"" visible=""false"" /></GIS>");
            InterfaceHandler.LstInterfaces.Clear();
            InterfaceHandler.LoadAllInterfaces(_game.Path);
            InterfaceHandler.GetInterfaceById("1").Visible = false;
            // Lets the new components be drawn once before the first click is checked.
            _game.Frame(0, 0, false);

            // No alignment attributes: top left, inside the margins.
            _game.Click(55, 25);
            Assert.True(_game.Visible("91"));
            // Width -1 on a top-level component: the screen less both margins.
            _game.Click(775, 570);
            Assert.True(_game.Visible("92"));

            // Height -1 in a panel (y 400-500): down to the panel's end less the bottom margin.
            _game.Click(150, 520);
            Assert.False(_game.Visible("94"));
            _game.Click(150, 480);
            Assert.True(_game.Visible("94"));
            // Width -1: the box is as wide as the line, which stays unwrapped.
            Assert.Equal("one two three", InterfaceHandler.GetTextBoxById("txtWide").Text);

            // Rows in the list's own font, though the last text drawn (txtWide) was in the title's.
            float row = _game.RowHeight();
            // lstTest starts at x 600, y 300: row 0, "one", has no event, while row 1, "two",
            // shows 93 from its own onclick.
            _game.Click(650, (int)(300 + row * 0.5f));
            Assert.False(_game.Visible("93"));
            _game.Click(650, (int)(300 + row * 1.5f));
            Assert.True(_game.Visible("93"));
        }
    }
}
