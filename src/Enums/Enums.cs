#region

using System;

#endregion

namespace FileRecovery.Enums {
	#region enums

	/// <summary>
	/// Single-bit flags in a byte. ATTR_LONG_NAME is not a bit of its own: 0x0F =
	/// 0x01|0x02|0x04|0x08, the FAT marker for a long-name entry.
	/// </summary>
	[Flags]
	public enum Attributes:byte {
		/// <summary>
		///     Режим доступа только для чтения
		/// </summary>
		ATTR_READ_ONLY = 0x01,

		/// <summary>
		///     Скрытый режим
		/// </summary>
		ATTR_HIDDEN = 0x02,

		/// <summary>
		///     Режим системного файла
		/// </summary>
		ATTR_SYSTEM = 0x04,

		/// <summary>
		///     Режим метки тома
		/// </summary>
		ATTR_VOLUME_ID = 0x08,

		/// <summary>
		///     Режим каталога
		/// </summary>
		ATTR_DIRECTORY = 0x10,

		/// <summary>
		///     Режим архива
		/// </summary>
		ATTR_ARCHIVE = 0x20,

		/// <summary>
		///     Режим длинного имени
		/// </summary>
		ATTR_LONG_NAME = 0x0F
	}

	/// <summary>
	///     Типы дисков
	/// </summary>
	public enum DriveType {
		/// <summary>
		///     Неопознанный тип
		/// </summary>
		Unknown,

		/// <summary>
		///     Нет корневого каталога
		/// </summary>
		No_Root_Directory,

		/// <summary>
		///     Съемный диск
		/// </summary>
		Removable_Disk,

		/// <summary>
		///     Локальный диск
		/// </summary>
		Local_Disk,

		/// <summary>
		///     Сетевой диск
		/// </summary>
		Network_Drive,

		/// <summary>
		///     Компакт-диск
		/// </summary>
		Compact_Disc,

		/// <summary>
		///     Диск ОЗУ
		/// </summary>
		RAM_Disk
	}

	/// <summary>
	///     Типы файловый систем
	/// </summary>
	public enum FileSystemTypes {
		/// <summary>
		/// Unknown is 0, the value of an unset field.
		/// </summary>
		Unknown,
		FAT12,
		FAT16,
		FAT32,
		ExFAT,
		NTFS
	}
	#endregion
}
