using System;
using System.Threading;
using PeltaVia;
using SolnoRel;
using Xunit;

namespace Tests
{
    public class LoggerTests
    {
        static double SteinhartHart(ushort counts)
        {
            // The counts are taken as a fraction of 32768 and scaled by 0.2, then turned into ln R
            // by the divider form 0.2·t/(0.2−t). The cubic in ln R is then inverted, less 273.15,
            // to give °C. For 5325 counts, t ≈ 0.0325 and ln R ≈ −3.25.
            double t = counts / 32768.0 * 0.2f;
            double lnR = Math.Log(0.2f * t / (0.2f - t));
            return 1 / (0.0033539908f + 0.00025788773f * lnR + 0.000002536481f * lnR * lnR + 0.000000053216393f * lnR * lnR * lnR) - 273.15;
        }

        [Fact]
        public void DriverConnectsReadsStartsAndStopsTheDockedLogger()
        {
            communication link = Devices.Link();
            PeltaVia.PeltaVia logger = PeltaVia.PeltaVia.GetPeltaVia(link);
            Assert.IsType<SterilDiskDevice>(logger);
            logger.setCommunication(link);
            Assert.Equal(1, logger.fastconnect());
            Assert.Equal(PeltaViaType.STERILCYLRADIO, logger.type);
            Assert.Equal(new DateTime(2030, 6, 30), logger.E2Expiry);
            Assert.Equal(4660, logger.E2address);
            Assert.Equal(3.0, logger.BatteryLevel, 2);

            VelvirexRead read = logger.getReadObject();
            Assert.True(logger.getCurrentRead(read));
            Assert.Equal(SteinhartHart(5325), logger.countsToCelsius(read.value[0]), 2);

            VelvirexMission mission = logger.getMissionObject();
            mission.period = 10;
            mission.stop = 3600;
            logger.startMission(mission);
            VelvirexMission running = logger.getMission();
            Assert.Equal(10u, running.period);
            Assert.Equal(3600u, running.stop);
            Assert.NotEqual(0, running.flags & VelvirexMission.ACQ_FLAG_STARTED);
            Assert.NotEqual(0, logger.stopMission() & MissionFlags.STOPPED);

            // A JUMBO logger takes stop as an absolute time; the mission counts it from start.
            logger.type = PeltaViaType.STERILDISKJUMBO;
            mission.start = 100;
            logger.startMission(mission);
            // The test expects getMission to give back the same 3600 that was asked for.
            Assert.Equal(3600u, logger.getMission().stop);
            logger.stopMission();
            link.getReaderPort().close();
        }

        /// <summary>
        /// The docked logger's reader, losing the replies of Lose exchanges once Pass exchanges
        /// have gone through.
        /// </summary>
        class LossyReader : device
        {
            public device Inner;
            public int Pass = int.MaxValue, Lose;
            bool losing;
            public string[] listDevices() { return Inner.listDevices(); }
            public bool open(int device, uint baud) { return Inner.open(device, baud); }
            public bool close() { return Inner.close(); }
            public bool putByte(byte b) { return Inner.putByte(b); }
            public bool getByte(ref byte b) { return Inner.getByte(ref b) && !losing; }
            /// <summary>
            /// Each flush counts as one exchange. Lose is only counted down once Pass is used up.
            /// With Pass 0 and Lose 1, the first flush sets losing (Pass −1, Lose 0) and the second
            /// clears it, because Lose is no longer above 0.
            /// </summary>
            public bool flush() { losing = Pass-- <= 0 && Lose-- > 0; return Inner.flush(); }
            public bool synchronize() { return Inner.synchronize(); }
            public bool signal(bool on) { return Inner.signal(on); }
            public bool GetSerialNumber(out string s) { return Inner.GetSerialNumber(out s); }
        }

        [Theory]
        [InlineData(typeof(SterilDiskDevice))]
        [InlineData(typeof(PressureDiskDevice))]
        [InlineData(typeof(PressureDisk05Device))]
        [InlineData(typeof(HumiDiskDevice))]
        public void E2RomTransfersResendALostBlockWholeAndGiveUpOnASilentLogger(Type driver)
        {
            communication link = Devices.Link();
            LossyReader reader = new LossyReader { Inner = link.getReaderPort() };
            link.setReaderPort(reader);
            PeltaVia.PeltaVia logger = (PeltaVia.PeltaVia)Activator.CreateInstance(driver);
            logger.setCommunication(link);
            logger.fastconnect();
            // The logger takes the first block written but its answer is lost.
            reader.Pass = 0;
            reader.Lose = 1;
            logger.writeE2Rom2();
            logger.fastconnect();
            Assert.Equal(4660, logger.E2address);

            // Silent once connected: the E2ROM read gives up.
            reader.Pass = 2;
            reader.Lose = int.MaxValue;
            Exception thrown = null;
            // The connect runs on a background thread joined for 20 seconds. A driver that never
            // gives up then fails the test instead of hanging the run or keeping the process
            // alive.
            Thread connect = new Thread(() => { try { logger.fastconnect(); } catch (Exception e) { thrown = e; } });
            connect.IsBackground = true;
            connect.Start();
            bool ended = connect.Join(20000);
            // The port is closed before the assertions, so it is closed even when one of them
            // fails.
            reader.close();
            Assert.True(ended);
            Assert.IsType<errorTIMEOUT>(thrown);
        }

        [Theory]
        [InlineData(typeof(PressureDiskDevice))]
        [InlineData(typeof(PressureDisk05Device))]
        public void AMissionUnreadAtConnectLeavesAnEmptyMission(Type driver)
        {
            communication link = Devices.Link();
            // Connect and the four E2ROM blocks are answered, the mission reads are not.
            LossyReader reader = new LossyReader { Inner = link.getReaderPort(), Pass = 6, Lose = 5 };
            link.setReaderPort(reader);
            PeltaVia.PeltaVia logger = (PeltaVia.PeltaVia)Activator.CreateInstance(driver);
            logger.setCommunication(link);
            logger.fastconnect();
            // The test expects an empty mission object, not null, when the mission reads get no
            // answer.
            Assert.NotNull(logger.currentMission);
            reader.close();
        }

        [Theory]
        [InlineData(typeof(PressureDiskDevice))]
        [InlineData(typeof(PressureDisk05Device))]
        [InlineData(typeof(HumiDiskDevice))]
        public void APlatinumSensorsCountsAreFoundFromItsTemperature(Type driver)
        {
            // Their default calibration is a platinum sensor's.
            PeltaVia.PeltaVia logger = (PeltaVia.PeltaVia)Activator.CreateInstance(driver);
            Assert.True(logger.isPT());
            // A round trip from 121.11 °C to counts and back should agree within 0.01 °C.
            Assert.Equal(121.11, logger.countsToCelsius((float)logger.celsiusToCounts(121.11)), 2);
        }

        [Fact]
        public void TypeFromSerialReadsTheFamilyDigits()
        {
            SterilDiskDevice logger = new SterilDiskDevice();
            // Different leading digits of the serial give different types. These four cases fix
            // the mapping.
            Assert.Equal(PeltaViaType.S_MICRO_L, logger.TypeFromSerial(1401012345));
            Assert.Equal(PeltaViaType.PASTEURCYL, logger.TypeFromSerial(2112345678));
            Assert.Equal(PeltaViaType.STERILDISKJUMBOFLOAT, logger.TypeFromSerial(1900100000));
            Assert.Equal(PeltaViaType.PASTEURCYLJUMBO, logger.TypeFromSerial(3812345678));
        }

        [Fact]
        public void LoggedReadingsDecodeErasedAndMarkerWords()
        {
            communication link = Devices.Link();
            PeltaVia.PeltaVia logger = PeltaVia.PeltaVia.GetPeltaVia(link);
            logger.setCommunication(link);
            logger.fastconnect();
            VelvirexMission mission = logger.getMissionObject();
            mission.period = 10;
            logger.startMission(mission);
            Assert.True(logger.download(false));
            Assert.Equal(8u, logger.TotalAcq);
            Assert.Equal(20000, logger.getLoggedReading(0).value[0]);
            // The 0xFF01 marker stands for the sample before it.
            Assert.Equal(5300, logger.getLoggedReading(5).value[0]);
            Assert.Equal(0xFFFF, logger.getLoggedReading(8).value[0]);
            link.getReaderPort().close();
        }
    }
}
