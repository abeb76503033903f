/*
 * Holds the fields decoded from one FAT directory entry and converts FAT's packed date and time
 * words into a DateTime.
 */
using System;
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    public class FatEntity
    {
        public FatEntity()
        {
            Name = string.Empty;
        }
        public override string ToString()
        {
            return Name;
        }
        public string Name { get; set; }
        public Attributes Attribute { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime LastAccess { get; set; }
        public DateTime DateWrite { get; set; }
        public ushort DIR_FstClusLO { get; set; }
        public ushort DIR_FstClusHI { get; set; }
        public uint FileSize { get; set; }
        public bool Skip { get; set; }
        /// <summary>
        /// Date packs year minus 1980 in bits 9–15, month in 5–8 and day in 0–4. Time packs hour in
        /// 11–15, minute in 5–10 and seconds divided by 2 in 0–4. Example: Time 0x6C2F gives
        /// 13:33:30. Values DateTime rejects, such as month 0, return a default DateTime.
        /// </summary>
        public static DateTime GetDateTime(UInt16 Date, UInt16 Time)
        {
            ushort wYear = 0, wMonth = 0, wDay = 0, wHour = 0, wMinute = 0, wSecond = 0;
            if (Date == 0)
            {
                //без даты
                return new DateTime(1980, 1, 1);
            }
            try
            {
                wYear = (ushort)((Date >> 9) + 1980);

                wMonth = (ushort)(Date << 7);
                wMonth >>= 12;

                wDay = (ushort)(Date << 11);
                wDay >>= 11;

                wSecond = (ushort)(Time << 11);
                wSecond = (ushort)((wSecond >> 11) * 2);

                wMinute = (ushort)(Time << 5);
                wMinute >>= 10;

                wHour = (ushort)(Time >> 11);

                return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond);
            }
            catch (Exception)
            {

                return new DateTime();
            }

        }
    }
}
