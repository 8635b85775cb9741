/*
 * Maps each GameType to a fixed GUID and a score goal through a static table built once in the
 * static constructor, and maps it to a localisation key for its display name. GetUUID and GetGoal
 * throw KeyNotFoundException for a type missing from the table. Origin is stored with goal -1,
 * while every other type has a positive goal.
 */
using System.Collections.Generic;
using System;

public static class GameTypeUtil
{
    private class GameTypeData
    {
        public GameType gameType;
        public Guid uuid;
        public int goal;

        public GameTypeData(GameType gameType, string uuid, int goal)
        {
            this.gameType = gameType;
            // The Guid string constructor throws FormatException on a malformed string, which
            // would fail the whole static constructor.
            this.uuid = new Guid(uuid);
            this.goal = goal;
        }
    }

    private static Dictionary<GameType, GameTypeData> gameTypeData;

    static GameTypeUtil()
    {
        gameTypeData = new Dictionary<GameType, GameTypeData>();

        // Dictionary.Add throws on a duplicate key, so each type may appear only once here.
        gameTypeData.Add(GameType.Origin, new GameTypeData(GameType.Origin, "5138E320-805E-11E2-9E96-0800200C9A66", -1));
        gameTypeData.Add(GameType.Windows, new GameTypeData(GameType.Windows, "51390A30-805E-11E2-9E96-0800200C9A66", 1000));
        gameTypeData.Add(GameType.Bombs, new GameTypeData(GameType.Bombs, "51390A31-805E-11E2-9E96-0800200C9A66", 2000));
        gameTypeData.Add(GameType.Pure, new GameTypeData(GameType.Pure, "51390A32-805E-11E2-9E96-0800200C9A66", 3000));
        gameTypeData.Add(GameType.Legs, new GameTypeData(GameType.Legs, "51390A33-805E-11E2-9E96-0800200C9A66", 1000));
        gameTypeData.Add(GameType.Collapse, new GameTypeData(GameType.Collapse, "51390A34-805E-11E2-9E96-0800200C9A66", 2000));
        gameTypeData.Add(GameType.Invisible, new GameTypeData(GameType.Invisible, "51390A35-805E-11E2-9E96-0800200C9A66", 1000));
        gameTypeData.Add(GameType.Fast, new GameTypeData(GameType.Fast, "51390A36-805E-11E2-9E96-0800200C9A66", 2000));
        gameTypeData.Add(GameType.Obstacles, new GameTypeData(GameType.Obstacles, "51390A37-805E-11E2-9E96-0800200C9A66", 1000));
    }

    public static Guid GetUUID(this GameType self)
    {
        return gameTypeData[self].uuid;
    }

    public static int GetGoal(this GameType self)
    {
        return gameTypeData[self].goal;
    }

    /// <summary>
    /// A type without a case leaves key empty when it reaches LocalizationManager.
    /// </summary>
    public static string GetName(this GameType self)
    {
        string key = string.Empty;

        switch (self)
        {
            case GameType.Origin:
                key = "@gametype_origin";
                break;

            case GameType.Windows:
                key = "@gametype_windows";
                break;

            case GameType.Bombs:
                key = "@gametype_bombs";
                break;

            case GameType.Pure:
                key = "@gametype_pure";
                break;

            case GameType.Legs:
                key = "@gametype_legs";
                break;

            case GameType.Collapse:
                key = "@gametype_collapse";
                break;

            case GameType.Invisible:
                key = "@gametype_invisible";
                break;

            case GameType.Fast:
                key = "@gametype_fast";
                break;

            case GameType.Obstacles:
                key = "@gametype_obstacles";
                break;
        }

        return LocalizationManager.GetString(key);
    }
}
