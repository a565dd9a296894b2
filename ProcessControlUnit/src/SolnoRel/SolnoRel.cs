using System;
using System.Text;

namespace SolnoRel
{
    #region packetDirectory
    /// <summary>
    /// Questa classe serve solo ad avere un "punto di ingresso" per le classi documentate doxygen.
    /// </summary>
    public class packetDirectory
    {
        /// <summary>
        /// Connessione.
        /// </summary>
        public const byte NET_CONNECT = 1;
        /// <summary>
        /// Lettura memoria e2rom.
        /// </summary>
        public const byte NET_READ_E2ROM = 16;
        /// <summary>
        /// Scrittura memoria e2rom.
        /// </summary>
        public const byte NET_WRITE_E2ROM = 17;
        /// <summary>
        /// Lettura memoria flash.
        /// </summary>
        public const byte NET_READ_FLASH = 32;
        /// <summary>
        /// Lettura memoria flash dei file grandi.
        /// </summary>
        public const byte NET_READ_FLASH_BIG = 33;
        /// <summary>
        /// Inizio di una sessione di acquisizioni.
        /// </summary>
        public const byte NET_START_MISSION = 48;
        /// <summary>
        /// Termine forzato di una sessione di acquisizioni.
        /// </summary>
        public const byte NET_STOP_MISSION = 49;

        /// <summary>
        /// Lettura stato punti di controllo.
        /// </summary>
        public const byte NET_SPOT_READ = 64;

        /// <summary>
        /// Lettura del livello batteria
        /// </summary>
        public const byte NET_GET_BATTERY_LEVEL = 186;

        /// <summary>
        /// Dimensione massima buffer acquisizioni.
        /// </summary>
        public const uint MAX_CONTENT_SIZE = 2048;
    }
    #endregion

    #region packetNET_CONNECT
    /// <summary>
    /// Pacchetto di connessione e autenticazione.
    /// </summary>
    public class packetNET_CONNECT : packet
    {
        #region comandi
        /// <summary>
        /// Comando di scollegamento (inizio autenticazione).
        /// </summary>
        public const ushort NET_CONNECT_DISCONNECT = 0;
        /// <summary>
        /// Comando di connessione (fine autenticazione).
        /// </summary>
        public const ushort NET_CONNECT_CONNECT = 0xffff;
        #endregion

        #region costanti
        /// <summary>
        /// Reply layout in bytes: the command and the header fields come first, then a 16-byte
        /// description at offset 30, giving at least 46 bytes in total.
        /// </summary>
        private const int OFS_COMMAND = 0;
        private const int OFS_MODEL = 2;
        private const int OFS_VERSION = 4;
        private const int OFS_EPOCH = 6;
        private const int OFS_TIME = 10;
        private const int OFS_FLASHSIZE = 14;
        private const int OFS_E2ROMSIZE = 18;
        private const int OFS_TOTALACQ = 22;
        private const int OFS_SERIAL = 26;
        private const int OFS_DESCRIPTION = 30;
        private const int SIZE = 46;
        #endregion

        #region costruttore
        /// <summary>
        /// Inizializza il pacchetto per la decodifica.
        /// </summary>
        public packetNET_CONNECT()
        {
            type = NET_CONNECT;
        }
        #endregion

        #region accesso
        /// <summary>
        /// Getters need the full 46-byte reply; a shorter packet throws errorFORMAT.
        /// </summary>
        private void checkGet()
        {
            if (type != NET_CONNECT) throw new errorBADTYPE();
            if (size < SIZE) throw new errorFORMAT();
        }

        private void checkSet()
        {
            type = NET_CONNECT;
        }
        /// <summary>
        /// Comando che varia a seconda del modello, ma
        /// sempre con NET_CONNECT_DISCONNECT all'inizio
        /// e con NET_CONNECT_CONNECT alla fine di un handshake.
        /// </summary>
        public ushort command
        {
            get
            {
                checkGet();
                return contentReadUInt16(OFS_COMMAND);
            }
            set
            {
                checkSet();
                // The closing CONNECT command carries three 16-bit words (command, model,
                // version); every other command carries only the command word.
                if (value == NET_CONNECT_CONNECT) size = sizeof(ushort) * 3; else size = sizeof(ushort);
                contentWriteUInt16(value, OFS_COMMAND);
            }
        }
        /// <summary>
        /// Codice che individua il modello di dispositivo.
        /// </summary>
        public ushort model
        {
            get
            {
                checkGet();
                return contentReadUInt16(OFS_MODEL);
            }
            set
            {
                checkSet();
                contentWriteUInt16(value, OFS_MODEL);
            }
        }
        /// <summary>
        /// Versione software/firmware.
        /// </summary>
        public ushort version
        {
            get
            {
                checkGet();
                return contentReadUInt16(OFS_VERSION);
            }
            set
            {
                checkSet();
                contentWriteUInt16(value, OFS_VERSION);
            }
        }
        /// <summary>
        /// Data e ora del dispositivo.
        /// </summary>
        public DateTime epoch
        {
            get
            {
                checkGet();
                // Device time is a count of seconds since 1 January 2000. Example: 86400 means 2
                // January 2000 00:00.
                DateTime e = new DateTime(2000, 1, 1);
                return e.AddSeconds(contentReadUInt32(OFS_EPOCH));
            }
        }
        /// <summary>
        /// Ore di funzionamento del dispositivo.
        /// </summary>
        public uint time
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_TIME);
            }
        }
        /// <summary>
        /// Memoria flash disponibile (in byte).
        /// </summary>
        public uint flashSize
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_FLASHSIZE);
            }
        }
        /// <summary>
        /// Memoria eeprom disponibile (in byte).
        /// </summary>
        public uint e2romSize
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_E2ROMSIZE);
            }
        }
        /// <summary>
        /// Numero di acquisizioni fatte dal dispositivo.
        /// </summary>
        public uint totalAcq
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_TOTALACQ);
            }
        }
        /// <summary>
        /// Numero di serie del dispositivo.
        /// </summary>
        public uint serial
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_SERIAL);
            }
        }
        /// <summary>
        /// Descrizione del dispositivo.
        /// </summary>
        public string description
        {
            get
            {
                checkGet();
                // Exactly 16 bytes are read as single-byte characters with no stop at zero, so
                // padding bytes end up in the string.
                StringBuilder sb = new StringBuilder(16);
                for (int i = 0; i < 16; i++)
                    sb.Append((char)contentReadByte(OFS_DESCRIPTION + i));
                return sb.ToString();
            }
        }
        #endregion
    }
    #endregion

    #region packetNET_READ_E2ROM

    /// <summary>
    /// Pacchetto di lettura configurazione.
    /// </summary>
    public class packetNET_READ_E2ROM : packet
    {
        #region costruttore

        /// <summary>
        /// Inizializza il pacchetto per la codifica.
        /// </summary>
        public packetNET_READ_E2ROM()
        {
            type = NET_READ_E2ROM;
            size = 0;
        }

        #endregion
    }
    #endregion

    #region packetNET_WRITE_E2ROM

    /// <summary>
    /// Pacchetto di scrittura configurazione.
    /// </summary>
    public class packetNET_WRITE_E2ROM : packet
    {
        #region costruttore

        /// <summary>
        /// Inizializza il pacchetto per la codifica.
        /// </summary>
        public packetNET_WRITE_E2ROM()
        {
            type = NET_WRITE_E2ROM;
            size = 64;
        }

        #endregion
    }
    #endregion

    #region packetNET_READ_FLASH
    /// <summary>
    /// Pacchetto di lettura memoria flash.
    /// </summary>
    public class packetNET_READ_FLASH : packet
    {
        #region costruttore

        /// <summary>
        /// Inizializza il pacchetto per la codifica.
        /// </summary>
        public packetNET_READ_FLASH()
        {
            type = NET_READ_FLASH;
            size = 0;
        }

        #endregion
    }
    #endregion

    #region packetNET_READ_FLASH_BIG
    /// <summary>
    /// Pacchetto di lettura memoria flash con conto alla rovescia.
    /// </summary>
    public class packetNET_READ_FLASH_BIG : packet
    {
        #region costruttore

        /// <summary>
        /// Inizializza il pacchetto per la codifica.
        /// </summary>
        public packetNET_READ_FLASH_BIG()
        {
            type = NET_READ_FLASH_BIG;
            size = 0;
        }

        #endregion
    }
    #endregion

    #region packetNET_JUMBO_START_MISSION

    /// <summary>
    /// Pacchetto di inizio acquisizione.
    /// </summary>
    public class packetNET_JUMBO_START_MISSION : packet
    {
        #region costanti
        /// <summary>
        /// Full layout is 32 bytes. Shorter devices send a truncated form, and size selects which
        /// optional fields exist: 22 bytes has no stop, 24 bytes has averages1 where stop would be,
        /// 26 bytes adds stop, and 28 bytes adds averages1 after stop.
        /// </summary>
        private const int OFS_START = 0;
        private const int OFS_PERIOD = 4;
        private const int OFS_FLAGS = 8;
        private const int OFS_EPOCH = 10;
        private const int OFS_TIME = 14;
        private const int OFS_NEXT = 18;
        private const int OFS_STOP = 22;
        private const int OFS_AVERAGES1 = 26;
        private const int OFS_CHECKPERIOD = 28;
        private const int OFS_CHECKTRIGGER = 30;
        public const int SIZE = 32;
        #endregion

        #region costruttori
        /// <summary>
        /// Inizializza il pacchetto per la codifica.
        /// </summary>
        public packetNET_JUMBO_START_MISSION()
        {
            type = NET_START_MISSION;
            size = 0; //usato per adattarsi elasticamente alla running
        }
        #endregion

        #region accesso

        /// <summary>
        /// Controlla
        /// </summary>
        private void checkGet()
        {
            if (type != NET_START_MISSION) throw new errorBADTYPE();
            // Accepts only sizes 32, 26, 28, 24 and 22; any other length throws errorFORMAT.
            if (size != SIZE && size != OFS_AVERAGES1 && size != OFS_CHECKPERIOD &&
                size != OFS_STOP + sizeof(ushort) && size != OFS_STOP) throw new errorFORMAT();
        }
        private void checkSet()
        {
            // Any setter forces the full 32-byte layout, so the size-dependent branches of the
            // other setters always take the SIZE case once a value has been set.
            type = NET_START_MISSION;
            size = SIZE;
        }
        /// <summary>
        /// Data e ora locale di inizio.
        /// </summary>
        public uint start
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_START);
            }
            set
            {
                checkSet();
                contentWriteUInt32(value, OFS_START);
            }
        }
        /// <summary>
        /// Periodo in secondi tra due acquisizioni consecutive.
        /// </summary>
        public uint period
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_PERIOD);
            }
            set
            {
                checkSet();
                contentWriteUInt32(value, OFS_PERIOD);
            }
        }
        /// <summary>
        /// Flag specificanti se da terminare o meno dopo l'uso della memoria flash.
        /// </summary>
        public ushort flags
        {
            get
            {
                checkGet();
                return contentReadUInt16(OFS_FLAGS);
            }
            set
            {
                checkSet();
                contentWriteUInt16(value, OFS_FLAGS);
            }
        }
        /// <summary>
        /// Data e ora del server che usa il pacchetto.
        /// Viene passata solo in scrittura.
        /// </summary>
        public DateTime epoch
        {
            get
            {
                checkGet();
                DateTime e = new DateTime(2000, 1, 1);
                return e.AddSeconds(contentReadUInt32(OFS_EPOCH));
            }
            set
            {
                checkSet();
                DateTime e = new DateTime(2000, 1, 1);
                // Seconds since 1 January 2000, cut to 32 bits. Example: 1 January 2000 00:01:00
                // gives 60. A date before that point gives a negative value, which the cast wraps.
                uint epochVal = (uint)((value.Ticks - e.Ticks) / TimeSpan.TicksPerSecond);
                contentWriteUInt32(epochVal, OFS_EPOCH);
            }
        }
        /// <summary>
        /// Ore di funzionamento del server che usa i file massa.
        /// Questo campo viene solo letto.
        /// </summary>
        public uint time
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_TIME);
            }
            set
            {
                checkSet();
                contentWriteUInt32(value, OFS_TIME);
            }
        }
        /// <summary>
        /// Ore di funzionamento a cui effettuare l'acquisizione successiva in base al funzionamento del server.
        /// </summary>
        public uint next
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_NEXT);
            }
            set
            {
                checkSet();
                contentWriteUInt32(value, OFS_NEXT);
            }
        }
        /// <summary>
        /// Se presente, ore di funzionamento a cui terminare l'acquisizione.
        /// </summary>
        public uint stop
        {
            get
            {
                checkGet();
                // When the packet is too short to hold stop, uint.MaxValue is returned to mean "no
                // stop".
                switch (size)
                {
                    case OFS_CHECKPERIOD:
                    case SIZE:
                        return contentReadUInt32(OFS_STOP);
                    default:
                        return uint.MaxValue;
                }
            }
            set
            {
                checkSet();
                if (size == SIZE || size == OFS_CHECKPERIOD)
                    contentWriteUInt32(value, OFS_STOP);
            }
        }
        /// <summary>
        /// Se presente, media tra due gruppi di misure
        /// nel formato DD000SSSSSSSSMMMM, con SSS
        /// numero di canali da 1 a 15 per i dati principali e
        /// MMM numero di canali da 1 a 15 per i dati di check.
        /// </summary>
        public ushort averages1
        {
            get
            {
                checkGet();
                // The position of averages1 depends on the size. A 24-byte packet keeps it where
                // stop would be, and packets with neither stop nor averages1 report the default 3.
                switch (size)
                {
                    case OFS_CHECKPERIOD:
                    case SIZE:
                        return contentReadUInt16(OFS_AVERAGES1);
                    case OFS_STOP + sizeof(ushort):
                        return contentReadUInt16(OFS_STOP);
                    default:
                        return 3;
                }
            }
            set
            {
                checkSet();
                switch (size)
                {
                    case OFS_CHECKPERIOD:
                    case SIZE:
                        contentWriteUInt16(value, OFS_AVERAGES1);
                        break;
                    case OFS_STOP + sizeof(ushort):
                        contentWriteUInt16(value, OFS_STOP);
                        break;
                }
            }
        }
        /// <summary>
        /// Se presente, secondi di ritardo tra la suddetta media e le misure di check.
        /// </summary>
        public ushort checkPeriod
        {
            get
            {
                checkGet();
                switch (size)
                {
                    case SIZE:
                        return contentReadUInt16(OFS_CHECKPERIOD);
                    default:
                        return 0;
                }
            }
            set
            {
                checkSet();
                if (size != SIZE) return;
                contentWriteUInt16(value, OFS_CHECKPERIOD);
            }
        }
        /// <summary>
        /// Se presente, numero di cicli fra le misure di check.
        /// </summary>
        public ushort checkTrigger
        {
            get
            {
                checkGet();
                switch (size)
                {
                    case SIZE:
                        return contentReadUInt16(OFS_CHECKTRIGGER);
                    default:
                        return 0;
                }
            }
            set
            {
                checkSet();
                if (size != SIZE) return;
                contentWriteUInt16(value, OFS_CHECKTRIGGER);
            }
        }
        #endregion
    }
    #endregion

    public class packetNET_STERILDISK_START_MISSION : packet
    {
        #region costanti
        private const int OFS_START = 0;
        private const int OFS_PERIOD = 4;
        private const int OFS_FLAGS = 8;
        private const int OFS_EPOCH = 10;
        private const int OFS_TIME = 14;
        private const int OFS_NEXT = 18;
        private const int OFS_STOP = 22;
        private const int OFS_AVERAGES1 = 26;
        private const int OFS_CHECKPERIOD = 28;
        private const int OFS_CHECKTRIGGER = 30;
        public const int SIZE = 32;
        #endregion

        #region costruttori
        /// <summary>
        /// Inizializza il pacchetto per la codifica.
        /// </summary>
        public packetNET_STERILDISK_START_MISSION()
        {
            // With size still 0 here, the stop setter writes nothing, and averages1 also writes
            // nothing because no case matches. These assignments only mark the packet type.
            type = NET_START_MISSION;
            size = 0; //usato per adattarsi elasticamente alla running
            averages1 = 3;
            stop = uint.MaxValue;
        }
        #endregion

        #region accesso

        /// <summary>
        /// Controlla
        /// </summary>
        private void checkGet()
        {
            // Unlike the other start-mission packet, size is not checked here, so a getter can
            // read past the valid length of a short packet.
            if (type != NET_START_MISSION) throw new errorBADTYPE();
        }
        /// <summary>
        /// Does not change size, so the setters' size checks depend on the size already set on the
        /// packet.
        /// </summary>
        private void checkSet()
        {
            type = NET_START_MISSION;
        }
        /// <summary>
        /// Data e ora locale di inizio.
        /// </summary>
        public uint start
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_START);
            }
            set
            {
                checkSet();
                contentWriteUInt32(value, OFS_START);
            }
        }
        /// <summary>
        /// Periodo in secondi tra due acquisizioni consecutive.
        /// </summary>
        public uint period
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_PERIOD);
            }
            set
            {
                checkSet();
                contentWriteUInt32(value, OFS_PERIOD);
            }
        }
        /// <summary>
        /// Flag specificanti se da terminare o meno dopo l'uso della memoria flash.
        /// </summary>
        public ushort flags
        {
            get
            {
                checkGet();
                return contentReadUInt16(OFS_FLAGS);
            }
            set
            {
                checkSet();
                contentWriteUInt16(value, OFS_FLAGS);
            }
        }
        /// <summary>
        /// Data e ora del server che usa il pacchetto.
        /// Viene passata solo in scrittura.
        /// </summary>
        public DateTime epoch
        {
            get
            {
                checkGet();
                DateTime e = new DateTime(2000, 1, 1);
                return e.AddSeconds(contentReadUInt32(OFS_EPOCH));
            }
            set
            {
                checkSet();
                DateTime e = new DateTime(2000, 1, 1);
                uint epochVal = (uint)((value.Ticks - e.Ticks) / TimeSpan.TicksPerSecond);
                contentWriteUInt32(epochVal, OFS_EPOCH);
            }
        }
        /// <summary>
        /// Ore di funzionamento del server che usa i file massa.
        /// Questo campo viene solo letto.
        /// </summary>
        public uint time
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_TIME);
            }
            set
            {
                checkSet();
                contentWriteUInt32(value, OFS_TIME);
            }
        }
        /// <summary>
        /// Ore di funzionamento a cui effettuare l'acquisizione successiva in base al funzionamento del server.
        /// </summary>
        public uint next
        {
            get
            {
                checkGet();
                return contentReadUInt32(OFS_NEXT);
            }
            set
            {
                checkSet();
                contentWriteUInt32(value, OFS_NEXT);
            }
        }
        /// <summary>
        /// Se presente, ore di funzionamento a cui terminare l'acquisizione.
        /// </summary>
        public uint stop
        {
            get
            {
                checkGet();
                switch (size)
                {
                    // Sizes 28 and 32 hold stop at offset 22; any other size reports
                    // uint.MaxValue.
                    case OFS_CHECKPERIOD:
                    case SIZE:
                        return contentReadUInt32(OFS_STOP);
                    default:
                        return uint.MaxValue;
                }
            }
            set
            {
                checkSet();
                if (size == SIZE || size == OFS_CHECKPERIOD)
                    contentWriteUInt32(value, OFS_STOP);
            }
        }
        /// <summary>
        /// Se presente, media tra due gruppi di misure
        /// nel formato DD000SSSSSSSSMMMM, con SSS
        /// numero di canali da 1 a 15 per i dati principali e
        /// MMM numero di canali da 1 a 15 per i dati di check.
        /// </summary>
        public ushort averages1
        {
            get
            {
                checkGet();
                // At size 24, averages1 is read from the stop offset; sizes with no averages1
                // return 3.
                switch (size)
                {
                    case OFS_CHECKPERIOD:
                    case SIZE:
                        return contentReadUInt16(OFS_AVERAGES1);
                    case OFS_STOP + sizeof(ushort):
                        return contentReadUInt16(OFS_STOP);
                    default:
                        return 3;
                }
            }
            set
            {
                checkSet();
                switch (size)
                {
                    case OFS_CHECKPERIOD:
                    case SIZE:
                        contentWriteUInt16(value, OFS_AVERAGES1);
                        break;
                    case OFS_STOP + sizeof(ushort):
                        contentWriteUInt16(value, OFS_STOP);
                        break;
                }
            }
        }
        /// <summary>
        /// Se presente, secondi di ritardo tra la suddetta media e le misure di check.
        /// </summary>
        public ushort checkPeriod
        {
            get
            {
                checkGet();
                switch (size)
                {
                    case SIZE:
                        return contentReadUInt16(OFS_CHECKPERIOD);
                    default:
                        return 0;
                }
            }
            set
            {
                checkSet();
                if (size != SIZE) return;
                contentWriteUInt16(value, OFS_CHECKPERIOD);
            }
        }
        /// <summary>
        /// Se presente, numero di cicli fra le misure di check.
        /// </summary>
        public ushort checkTrigger
        {
            get
            {
                checkGet();
                switch (size)
                {
                    case SIZE:
                        return contentReadUInt16(OFS_CHECKTRIGGER);
                    default:
                        return 0;
                }
            }
            set
            {
                checkSet();
                if (size != SIZE) return;
                contentWriteUInt16(value, OFS_CHECKTRIGGER);
            }
        }
        #endregion
    }
}
