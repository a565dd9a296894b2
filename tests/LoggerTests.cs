using System;
using PeltaVia;
using SolnoRel;
using Xunit;

namespace Tests
{
    public class LoggerTests
    {
        static double SteinhartHart(ushort counts)
        {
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
            link.getReaderPort().close();
        }

        [Fact]
        public void TypeFromSerialReadsTheFamilyDigits()
        {
            SterilDiskDevice logger = new SterilDiskDevice();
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
