/*
 * Tests FirmwareImageInfoFactory and the FirmwareInfo subclasses without a database. A web index
 * in INI form is read from an in-memory stream: ';' starts a comment line, brackets start a
 * section, and the remaining lines are key=value pairs. The factory returns one typed image for
 * each section that has a Path, plus the "Last modified" text taken from a header comment. The
 * other tests fix how an image type is chosen from the file name or the path, how image dates are
 * parsed, and how CompareVersions orders images, including a special case for Jetdirect images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Common;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    public class FirmwareTests
    {
        /// <summary>
        /// The first section becomes a PJL image whose model list is its section name, and the
        /// second a Jetdirect image where Revision and CIDate replace Version and Date. The third
        /// becomes a NetMfp image with an explicit SupportedModels, and the last has no Path and is
        /// dropped.
        /// </summary>
        private const string Index =
            "; Firmware index\n" +
            "; Last modified: 2026-11-30\n" +
            "\n" +
            "[LaserJet M607]\n" +
            "Name=ljm607.rfu\n" +
            "Path=https://example.invalid/pfirmware/ljm607.rfu\n" +
            "Version=2409081_000\n" +
            "Date=20241108\n" +
            "Size=1234\n" +
            "Languages=en\n" +
            "[JetDirect 2900nw]\n" +
            "Name=j8031.dld\n" +
            "Path=https://example.invalid/jetdirect/j8031.dld\n" +
            "Version=V.45.31\n" +
            "Revision=V.45.32\n" +
            "CIDate=03/15/2025\n" +
            "Date=20250101\n" +
            "[MFP E50145]\n" +
            "Name=e50145.bdl\n" +
            "Path=https://example.invalid/ftp/e50145.bdl\n" +
            "Version=5.7.1\n" +
            "Date=20250612\n" +
            "SupportedModels=mfp e50145,mfp e50150\n" +
            "[Incomplete]\n" +
            "Name=nopath.rfu\n" +
            "Version=1.0\n" +
            "; end\n";

        /// <summary>
        /// Each call returns a new stream over the UTF-8 bytes, so the same text can be parsed more
        /// than once.
        /// </summary>
        private static Stream StreamOf(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void AWebIndexGivesTypedImages()
        {
            List<FirmwareInfo> images;
            string lastModified;
            // FirmwareType.Unknown lets the factory pick the image type for each section
            // separately.
            FirmwareImageInfoFactory.CreateImagesFromWebIndexStream(StreamOf(Index), FirmwareType.Unknown, out images, out lastModified);

            // The value is the text after the colon on the "Last modified" comment line, without
            // the surrounding space.
            Assert.Equal("2026-11-30", lastModified);
            // an image without a path is left out
            Assert.Equal(3, images.Count);

            PJLFirmwareInfo pjl = Assert.IsType<PJLFirmwareInfo>(images[0]);
            Assert.Equal(FirmwareType.PJL, pjl.ImageType);
            Assert.Equal("ljm607.rfu", pjl.Name);
            // When a section has no SupportedModels key, its section name, upper-cased, serves as
            // the model list.
            Assert.Equal("LASERJET M607", pjl.SupportedModels);
            Assert.Equal("20241108", pjl.DateCode);
            Assert.Equal(1234, pjl.Size);
            Assert.Equal("en", pjl.SupportedLanguages);

            // the revision wins over the version, the CI date over the date
            JetdirectFirmwareInfo jetdirect = Assert.IsType<JetdirectFirmwareInfo>(images[1]);
            Assert.Equal(FirmwareType.JetDirect, jetdirect.ImageType);
            Assert.Equal("V.45.32", jetdirect.Version);
            // CIDate is given as month/day/year and comes out rearranged as a yyyyMMdd date code.
            Assert.Equal("20250315", jetdirect.DateCode);

            NetMfpFirmwareInfo netMfp = Assert.IsType<NetMfpFirmwareInfo>(images[2]);
            Assert.Equal(FirmwareType.NetMfp, netMfp.ImageType);
            // An explicit SupportedModels list is upper-cased as a whole, keeping its comma.
            Assert.Equal("MFP E50145,MFP E50150", netMfp.SupportedModels);

            Assert.Equal("2026-11-30", FirmwareImageInfoFactory.GetVersionOfFirmwareIndexFromWebStream(StreamOf(Index), FirmwareType.Unknown));

            // An empty stream gives an empty list, and the version lookup below gives an empty
            // string, with no exception in either case.
            FirmwareImageInfoFactory.CreateImagesFromWebIndexStream(StreamOf(""), FirmwareType.Unknown, out images, out lastModified);
            Assert.Empty(images);
            Assert.Equal(string.Empty, FirmwareImageInfoFactory.GetVersionOfFirmwareIndexFromWebStream(StreamOf(""), FirmwareType.Unknown));
        }

        [Fact]
        public void TheTypeComesFromTheFileNameThenFromThePath()
        {
            // With NETWORK_FIRMWARE, a .dld file name gives a Jetdirect image, while System with a
            // bare name gives UnknownFirmwareInfo.
            Assert.IsType<JetdirectFirmwareInfo>(FirmwareImageInfoFactory.CreateFirmwareImageInfo(FirmwareType.NETWORK_FIRMWARE, "a.dld", "V.1.1", DateTime.Today, "X", "X"));
            Assert.IsType<UnknownFirmwareInfo>(FirmwareImageInfoFactory.CreateFirmwareImageInfo(FirmwareType.System, "a", "1", DateTime.Today, "X", "X"));
            Assert.IsType<UnknownFirmwareInfo>(FirmwareImageInfoFactory.CreateUnknownFirmwareInfo());

            List<FirmwareInfo> images;
            string lastModified;
            // ".bin" settles nothing, so the image type is taken from the path, and this one comes
            // out as PJL.
            string index = "[Model A]\nName=image.bin\nPath=https://example.invalid/pfirmware/image.bin\nVersion=1.0\nDate=20240101\n; end\n";
            FirmwareImageInfoFactory.CreateImagesFromWebIndexStream(StreamOf(index), FirmwareType.Unknown, out images, out lastModified);
            Assert.IsType<PJLFirmwareInfo>(Assert.Single(images));
        }

        [Fact]
        public void ImageDatesParseInTheirFormatOrAnyOther()
        {
            // The value is tried in the given format first and then in any form that parses; text
            // that does not parse gives DateTime.MinValue instead of throwing.
            Assert.Equal(new DateTime(2024, 11, 8), FirmwareImageInfoFactory.ParseImageDateFromValue("20241108", "yyyyMMdd"));
            Assert.Equal(new DateTime(2024, 11, 8), FirmwareImageInfoFactory.ParseImageDateFromValue("2024-11-08", "yyyyMMdd"));
            Assert.Equal(DateTime.MinValue, FirmwareImageInfoFactory.ParseImageDateFromValue("not a date", "yyyyMMdd"));
        }

        [Fact]
        public void VersionsCompareByDateCodeThenByVersion()
        {
            FirmwareInfo image = new PJLFirmwareInfo("a.rfu", "2409081_000", new DateTime(2024, 11, 8), "X");
            // A positive result means the image is newer than the argument. An equal version and
            // date give 0, a later date with the same version gives a negative result, and an
            // older version gives a positive one.
            Assert.Equal(0, image.CompareVersions("2409081_000", new DateTime(2024, 11, 8)));
            Assert.True(image.CompareVersions("2409081_000", new DateTime(2025, 1, 1)) < 0);
            Assert.True(image.CompareVersions("2309081_000", new DateTime(2024, 11, 8)) > 0);
            // A newer version string gives a negative result even when paired with a far earlier
            // date.
            Assert.True(image.CompareVersions("2509081_000", new DateTime(1900, 1, 1)) < 0);
            // Null compares as 1, and an image with a different name and model but the same
            // version and date compares as 0.
            Assert.Equal(1, image.CompareVersions((FirmwareInfo)null));
            Assert.Equal(0, image.CompareVersions(new PJLFirmwareInfo("b.rfu", "2409081_000", new DateTime(2024, 11, 8), "Y")));

            // An unknown image returns -1 here, against any version.
            Assert.Equal(-1, new UnknownFirmwareInfo().CompareVersions("1", DateTime.Today));
        }

        [Fact]
        public void AJetdirectOffCycleReleaseIsNewerThanAnyVersion()
        {
            FirmwareInfo offCycle = new JetdirectFirmwareInfo("a.dld", "VX45", new DateTime(2024, 1, 1), "X");
            // A version without dots, such as "VX45", returns 1 against a dotted version, even one
            // with a later date.
            Assert.Equal(1, offCycle.CompareVersions("V.45.31", new DateTime(2025, 1, 1)));

            FirmwareInfo library = new JetdirectFirmwareInfo("a.dld", "V.45.31", new DateTime(2024, 1, 1), "X");
            // A dotted version compared with an argument that has no dots returns -1, while two
            // dotted versions compare by their numbers.
            Assert.Equal(-1, library.CompareVersions("Z", new DateTime(2020, 1, 1)));
            Assert.True(library.CompareVersions("V.45.30", new DateTime(2024, 1, 1)) > 0);
        }
    }
}
