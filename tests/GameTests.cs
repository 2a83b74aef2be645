/*
 * Plays examples/Play as a player would and checks the text that Play.Screen prints. Each test
 * first sets the saved level in PlayerPrefs, then starts a fresh scene and sends keys, swipes and
 * clicks through Play.Do. PlayerPrefs is a file beside the program and the scene is static, so
 * state carries between tests; calling Start first makes each begin from its own saved level.
 * Board rows are compared as four-character cells: a tile's sprite name, _ for empty, . for no
 * cell, * for finished.
 */
using UnityEngine;
using Xunit;

// The stand-in holds one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of the game, played through examples/Play's own scene and frames.
public class GameTests
{
    /// <summary>
    /// One board row of level 1: the tile 1, an empty cell, then -1.
    /// </summary>
    const string LevelOne = "   .   1   _  -1   .";
    /// <summary>
    /// The same row after one move right, with the 1 slid into the empty cell.
    /// </summary>
    const string LevelOneMovedRight = "   .   _   1  -1   .";

    // Starts Play with this level saved (0: no saved progress) and returns its first screen.
    internal static string Start(int savedLevel)
    {
        // Set before Play.Start, because the level is read while Start builds the game.
        PlayerPrefs.SetInt("_Level", savedLevel);
        Play.Start();
        return Play.Screen();
    }

    /// <summary>
    /// The level numeral and the showing buttons, with hint standing for the Operation object.
    /// </summary>
    static string FirstLine(string screen) => screen.Split('\n')[0];

    [Fact]
    public void StartOpensLevelOneWithItsHintOrTheSavedLevelWithPre()
    {
        string fresh = Start(0);
        Assert.Equal("level 壹  showing: BtnRestart hint", FirstLine(fresh));
        Assert.Contains(LevelOne, fresh);
        Assert.Equal("level 壹拾贰  showing: BtnRestart BtnPre", FirstLine(Start(12)));
        Assert.Equal("level 贰拾  showing: BtnRestart BtnPre", FirstLine(Start(20)));
    }

    [Fact]
    public void KeySlidesATileOneCell()
    {
        Start(0);
        Assert.Contains(LevelOneMovedRight, Play.Do("d"));
    }

    [Fact]
    public void SwipeSlidesATileOneCell()
    {
        Start(0);
        Assert.Contains(LevelOneMovedRight, Play.Do("swipe right"));
    }

    [Fact]
    public void SpaceAndRestartButtonBuildTheLevelAfresh()
    {
        Start(0);
        Play.Do("d");
        Assert.Contains(LevelOne, Play.Do("space"));
        Play.Do("d");
        Assert.Contains(LevelOne, Play.Do("click BtnRestart"));
    }

    [Fact]
    public void PreAndNextBrowseTheUnlockedLevels()
    {
        Start(3);
        // Level 3 is the highest unlocked, so BtnNext is hidden and Do returns at once without
        // running frames.
        Assert.Equal("BtnNext is not showing\n", Play.Do("click BtnNext"));
        Assert.Equal("level 贰  showing: BtnRestart BtnNext BtnPre", FirstLine(Play.Do("click BtnPre")));
        Assert.Equal("level 壹  showing: BtnRestart BtnNext", FirstLine(Play.Do("click BtnPre")));
        Assert.Equal("BtnPre is not showing\n", Play.Do("click BtnPre"));
        // From level 1, Next goes to 2, then to 3, where it hides again.
        Play.Do("click BtnNext");
        Assert.Equal("level 叁  showing: BtnRestart BtnPre", FirstLine(Play.Do("click BtnNext")));
    }

    [Fact]
    public void WinShowsAndSavesTheNextLevelWhichTheNextStartOpens()
    {
        Start(0);
        Play.Do("d");
        Assert.Equal("level 贰  showing: BtnRestart BtnPre", FirstLine(Play.Do("d")));
        // No SetInt here: the level that winning saved is what this restart opens.
        Play.Start();
        Assert.Equal("level 贰  showing: BtnRestart BtnPre", FirstLine(Play.Screen()));
    }
}

public class BumpTests
{
    [Fact]
    public void TileBumpingOneItCannotJoinStaysWhileTheOthersMove()
    {
        // Both asserts read the single screen that one left move leaves.
        GameTests.Start(8);
        string screen = Play.Do("a");
        Assert.Contains("   .   .  15   1   _", screen);
        Assert.Contains("   .   1  15   _   .", screen);
        Assert.Contains("   .   _   1  15   .", Play.Do("d"));
    }
}

public class WordTableTests
{
    // A winning key sequence for each level, from shared/word-table.md.
    static readonly string[] Wins =
    {
        "dd", "aaaaddw", "waas", "aadw", "aasd", "waadw", "dwwdwsas", "dsswaaw", "wdwassd", "awdsddsawsa",
        "asaawdwdsawawasawawdwssddssa", "aadsd", "ssawdwdsdsaa", "asswwwwsasd", "wwwsaasdd",
        "waasdssawwddwdwassaassddd", "wdwddsdsaasawwdddwwaaa", "aaaadsdwwdd", "sawawadsdsdwdwdasasa",
        "wwddsswwawaadsdwdasssdds",
    };

    /// <summary>
    /// The Level text for each level, where index 0 is level 1.
    /// </summary>
    static readonly string[] Numerals =
    {
        "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖", "壹拾", "壹拾壹", "壹拾贰", "壹拾叁", "壹拾肆", "壹拾伍",
        "壹拾陆", "壹拾柒", "壹拾捌", "壹拾玖", "贰拾",
    };

    /// <summary>
    /// Sends each character as its own command and returns the last screen, or null for an empty
    /// string.
    /// </summary>
    static string Keys(string keys)
    {
        string screen = null;
        foreach (char key in keys)
        {
            screen = Play.Do(key.ToString());
        }
        return screen;
    }

    [Fact]
    public void MergeFormsTheTablesWordAndShowsItsCardTheFirstTimeOnly()
    {
        GameTests.Start(2);
        string screen = Keys("aaaa");
        Assert.Contains("   2   _   _   _   _", screen);
        // The card line is the sprite name, then the pinyin, source and explanation texts.
        Assert.Contains("card 2  lín | 木 + 木 | 成片的树木，如树林", screen);
        Assert.DoesNotContain("card", Play.Do("d"));
        // After space rebuilds the level, the same merge shows no card.
        Play.Do("space");
        screen = Keys("aaaa");
        Assert.Contains("   2   _   _   _   _", screen);
        Assert.DoesNotContain("card", screen);
    }

    [Fact]
    public void EveryLevelIsWonByItsSequenceAndLevelTwentyStays()
    {
        GameTests.Start(0);
        for (int level = 1; level <= 20; level++)
        {
            string screen = Keys(Wins[level - 1]);
            // After winning level n the screen shows level n+1, capped at 20: level 1 checks index
            // 1 (贰), and levels 19 and 20 both check index 19 (贰拾).
            Assert.StartsWith("level " + Numerals[System.Math.Min(level, 19)] + " ", screen);
            Assert.Equal(System.Math.Min(level + 1, 20), PlayerPrefs.GetInt("_Level"));
        }
        // After the last win, no board cell shows a negative number.
        Assert.DoesNotMatch(@"-\d", Play.Screen());
    }
}
