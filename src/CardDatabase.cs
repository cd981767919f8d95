/*
 * Loads every card from StreamingAssets/Cards.txt, in the format written at its top.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each line that is not blank and does not start with '#' is one card:
/// title|side|type|faction|subtypes|supported. Enum names must match exactly, and the subtypes
/// field is space-separated and may be empty.
/// </summary>
public class CardDatabase
{
    public List<CardInfo> Cards = new List<CardInfo>();

    public CardDatabase()
    {
        foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Cards.txt")))
        {
            if (line.Trim().Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // A line with fewer than six fields, or with an unknown enum name, throws out of the
            // constructor.
            string[] fields = line.Split('|');
            // IsSupported is true only for the exact text "yes".
            Cards.Add(new CardInfo
            {
                Title = fields[0],
                Side = Enum.Parse<PlayerSide>(fields[1]),
                Type = Enum.Parse<CardType>(fields[2]),
                Faction = Enum.Parse<Faction>(fields[3]),
                SubTypes = fields[4].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Enum.Parse<Subtype>).ToList(),
                IsSupported = fields[5] == "yes",
            });
        }
    }

    /// <summary>
    /// Matches the exact, case-sensitive title. If titles repeat, the first card wins; if none
    /// matches, the result is null.
    /// </summary>
    public CardInfo GetCardOrNull(string title)
    {
        return Cards.FirstOrDefault(c => c.Title == title);
    }
}
