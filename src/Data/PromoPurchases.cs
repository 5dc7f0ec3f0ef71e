/*
 * Promo offer table row. CSV headers map to the start level, header and description texts,
 * discount, duration, and the old and new price ids.
 */
using System;
using Core.Assets;
using Data;
using FileSystem;
using View.UI;

namespace Data
{
    public class PromoPurchases
    {
        [CSVName("id")] public int id = 0;
        [CSVName("StartLvl")] public int startLevel = 0;
        [CSVName("Header")] public string header = null;
        [CSVName("Description")] public string description = null;
        [CSVName("Discount")] public int discount = 0;
        [CSVName("Duration")] public TimeSpan duration = TimeSpan.Zero;
        [CSVName("OldPriceId")] public string oldPriceId = null;
        [CSVName("NewPriceID")] public string newPriceId = null;
    }
}
