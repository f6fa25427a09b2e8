/*
 * Turns a text firmware index read from a stream into FirmwareInfo objects and extracts the "Last
 * modified:" stamp from its comment lines. Lines are trimmed first. A line starting with ";" is a
 * comment and an empty line is skipped. A line starting with "[" opens an image section whose
 * bracketed text gives the model list, and the "key=value" lines after it set attributes until the
 * next "[" line. CreateImagesFromWebIndexStream runs the scan and hands each section to
 * ParseNextImage. The two share the current line through a ref parameter, so the "[" line that
 * ends one section becomes the opening line of the next. Each complete section becomes a typed
 * FirmwareInfo through CreateFirmwareImageInfo, with the type guessed from the image name and,
 * failing that, from its path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Common;
using System.Collections.Concurrent;

namespace DataObjects
{
    public class FirmwareImageInfoFactory
    {
        #region UnknownFirmwareInfoFactory
        /// <summary>
        /// Returns a new UnknownFirmwareInfo on each call, never a shared instance.
        /// </summary>
        public static FirmwareInfo CreateUnknownFirmwareInfo()
        {
            return new UnknownFirmwareInfo();
        } 
        #endregion

        #region Image Info Factory
        /// <summary>
        /// Creates the firmware image info.
        /// </summary>
        /// <param name="firmwareType">Type of the firmware.</param>
        /// <param name="imageID">The image ID.</param>
        /// <param name="imageVersion">The image version.</param>
        /// <param name="imageDateCode">The image date code.</param>
        /// <param name="imageModels">The image models.</param>
        /// <param name="modelsDisplayString">The models display string.</param>
        /// <returns></returns>
        public static FirmwareInfo CreateFirmwareImageInfo(FirmwareType firmwareType, string imageID, string imageVersion, DateTime imageDateCode, string imageModels, string modelsDisplayString)
        {
            FirmwareInfo firmwareImageInfo = null;

            // Maps each known firmware type to its concrete FirmwareInfo class; UNKNOWN_FIRMWARE
            // and any other value fall to the default branch.
            switch (firmwareType)
            {
                case FirmwareType.PRINTER_FIRMWARE:
                    firmwareImageInfo = new PJLFirmwareInfo(imageID, imageVersion, imageDateCode, imageModels);
                    break;

                case FirmwareType.NETWORK_FIRMWARE:
                    firmwareImageInfo = new JetdirectFirmwareInfo(imageID, imageVersion, imageDateCode, imageModels);
                    break;

                case FirmwareType.NET_MFP:
                    firmwareImageInfo = new NetMfpFirmwareInfo(imageID, imageVersion, imageDateCode, imageModels);
                    break;

                // For an unrecognized type the image ID, version, date and models are dropped, and
                // an empty UnknownFirmwareInfo is returned instead.
                default:
                    firmwareImageInfo = new UnknownFirmwareInfo();
                    break;
            }

            return firmwareImageInfo;
        } 
        #endregion

        #region Parse Firmware Indexes
        /// <summary>
        /// Creates the images from the web index stream.
        /// </summary>
        /// <param name="indexStream">The index stream.</param>
        /// <param name="type">The type.</param>
        /// <param name="firmwareInfoList">The firmware information list.</param>
        /// <param name="lastModifiedDate">The last modified date.</param>
        public static void CreateImagesFromWebIndexStream(Stream indexStream, FirmwareType type, out List<FirmwareInfo> firmwareInfoList, out string lastModifiedDate)
        {
            // Both out values are set before the null check, so a null stream yields an empty list
            // and an empty date rather than nulls.
            firmwareInfoList = new List<FirmwareInfo>();
            FirmwareInfo imageInfo = null;
            lastModifiedDate = string.Empty;
            
            if (indexStream == null)
                return;

            // Disposing the StreamReader also closes the caller's stream, so it cannot be read
            // again after this call.
            using (StreamReader imageStream = new StreamReader(indexStream))
            {
                if (imageStream == null)
                    return;

                // Reads the first line ahead of the loop; an empty stream gives null, which
                // becomes an empty string.
                string line = (imageStream.ReadLine() ?? string.Empty).Trim();

                // Each pass works on the line already held in line, and each branch is responsible
                // for loading the next one.
                while (!imageStream.EndOfStream)
                {
                    if (IsComment(line))
                    {
                        // Given a comment such as "; Last modified: build 7", the text after the
                        // marker is trimmed to "build 7". A later comment with the marker
                        // overwrites an earlier one, so the last one found wins.
                        if (line.Contains("Last modified:"))
                        {
                            int lastModifiedIndex = line.IndexOf("Last modified:") + "Last modified:".Length;
                            lastModifiedDate = line.Substring(lastModifiedIndex).Trim();
                        }
                        // The loop condition has just confirmed the stream is not at its end, so
                        // ReadLine yields a line here rather than null.
                        line = imageStream.ReadLine().Trim();
                    }
                    else if (IsBlank(line))
                    {
                        line = imageStream.ReadLine().Trim();
                    }
                    else if (IsBeginningOfNextImage(line))
                    {
                        // ParseNextImage consumes the section and leaves line on the next "[" line
                        // or the last line it read, so no read follows here and that line is
                        // examined on the next pass.
                        imageInfo = ParseNextImage(imageStream, type, ref line);

                        // A null result means the section lacked a required field or the header
                        // was the last line, so nothing is added.
                        if (imageInfo != null)
                        {
                            firmwareInfoList.Add(imageInfo);
                        }
                    }
                    else
                    {
                        // Any other line outside a section, such as a stray key=value, is read
                        // past and ignored.
                        line = imageStream.ReadLine().Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the version of firmware index from web stream.
        /// </summary>
        /// <param name="indexStream">The index stream.</param>
        /// <param name="type">The type.</param>
        /// <returns>firmware index version.</returns>
        public static string GetVersionOfFirmwareIndexFromWebStream(Stream indexStream, FirmwareType type) 
        {
            // Uses the same comment rules as the full parse but stops at the first "Last
            // modified:" comment and returns its text. It returns an empty string when the stream
            // is null or no such comment is seen, and it also closes the stream.
            string lastModifiedDate = string.Empty;
            if (indexStream == null)
                return lastModifiedDate;

            using (StreamReader imageStream = new StreamReader(indexStream))
            {
                if (imageStream == null)
                    return lastModifiedDate;

                string line = (imageStream.ReadLine() ?? string.Empty).Trim();

                while (!imageStream.EndOfStream)
                {
                    if (IsComment(line) && line.Contains("Last modified:"))
                    {
                        int lastModifiedIndex = line.IndexOf("Last modified:") + "Last modified:".Length;
                        lastModifiedDate = line.Substring(lastModifiedIndex).Trim();
                        break;
                    }
                    line = imageStream.ReadLine().Trim();
                }
            }

            return lastModifiedDate;
        }
        #endregion

        #region Parse Index Helper Methods 
        /// <summary>
        /// Tries the exact "yyyyMMdd" form first, then a general parse, and returns
        /// DateTime.MinValue for null or unparseable input.
        /// </summary>
        [Obsolete]
        private static DateTime ParseDateCode(string datecode)
        {
            DateTime imageDateCode = DateTime.MinValue;

            if (datecode != null)
            {
                try
                {
                    imageDateCode = DateTime.ParseExact(datecode, "yyyyMMdd", new CultureInfo("en-US"));
                }
                catch (Exception)
                {
                    DateTime potentialDatecode;
                    if (DateTime.TryParse(datecode, out potentialDatecode))
                    {
                        imageDateCode = potentialDatecode;
                    }
                }
            }

            return imageDateCode;
        }


        /// <summary>
        /// Parses the next image.
        /// </summary>
        /// <param name="imageStream">The image stream.</param>
        /// <param name="type">The type.</param>
        /// <param name="line">The line.</param>
        /// <returns></returns>
        private static FirmwareInfo ParseNextImage(StreamReader imageStream, FirmwareType type, ref string line)
        {
            // DateTime.MinValue stands for "not given"; ChooseDate relies on this to tell a
            // missing CI date from a real one.
            DateTime imageCIDate = DateTime.MinValue;
            DateTime imageDate = DateTime.MinValue;
            string imageOldValueName = string.Empty;
            string imageModels = string.Empty;
            string imageLocation = null;
            string imageVersion = string.Empty;
            string imageRevision = string.Empty;
            string imageLanguages = string.Empty;
            long imageSize = 0;

            FirmwareInfo imageInfo = null;

            // When the "[" header is the last line of the stream, the loop never runs and the
            // method returns null.
            if (imageStream != null && !imageStream.EndOfStream)
            {
                bool endOfImage = false;
                // A header such as "[Model A]" yields "MODEL A"; a later SupportedModels attribute
                // replaces it.
                imageModels = ParseModelFromWebIndexLine(line);
                imageModels = imageModels.ToUpperInvariant();
                
                while (!imageStream.EndOfStream && !endOfImage)
                {
                    // Reading happens before the checks, so the header line passed in is never
                    // treated as an attribute.
                    line = imageStream.ReadLine().Trim();

                    if (IsComment(line))
                    {
                        continue;
                    }

                    if (IsBeginningOfNextImage(line))
                    {
                        // The "[" line ends the section and stays in line for the caller, so it is
                        // not lost.
                        endOfImage = true;
                    }
                    else
                    {
                        string attr;
                        string value;
                        // Lines that are not a single key=value pair, or whose key matches no case
                        // below, are silently ignored.
                        if (TryParseImageAttribute(line, out attr, out value))
                        {
                            switch (attr)
                            {
                                case "Path":
                                    imageLocation = value;
                                    break;

                                case "Version":
                                    imageVersion = value;
                                    break;

                                case "Revision":
                                    imageRevision = value;
                                    break;

                                case "Date":
                                    imageDate = ParseImageDateFromValue(value, "yyyyMMdd");
                                    break;

                                case "CIDate":
                                    // "00/00/0000" means no CI date and maps straight to
                                    // DateTime.MinValue without parsing.
                                    imageCIDate = value.Equals("00/00/0000") ? DateTime.MinValue : ParseImageDateFromValue(value, "MM/dd/yyyy");                                    
                                    break;

                                case "Name":
                                    imageOldValueName = value;
                                    break;

                                case "Size":
                                    long result;
                                    // A failed parse leaves result at 0, so a non-numeric Size is
                                    // stored as zero.
                                    long.TryParse(value, out result);
                                    imageSize = result;
                                    break;

                                case "Languages":
                                    imageLanguages = value;
                                    break;

                                // Uppercasing gives the same case whether the models came from the
                                // header or from this attribute.
                                case "SupportedModels":
                                    //modalize to upper case for consistency in the DB.
                                    imageModels = value.ToUpperInvariant();
                                    break;
                            }
                        }
                    }
                }

                // A non-empty Revision wins over Version: with Version=1.0 and Revision=1.0.2 the
                // image version becomes 1.0.2.
                if (!imageRevision.Equals(string.Empty))
                {
                    imageVersion = imageRevision;
                }

                // The Name, models, Path and the chosen version must all be non-empty, or the
                // section yields no image.
                if (HasAllRequiredFields(imageOldValueName, imageModels, imageLocation, imageVersion))
                {
                    // The Name value becomes the image ID and the model list is passed twice, as
                    // both models and display string. The CI date is used when present, otherwise
                    // Date.
                    imageInfo = CreateFirmwareImageInfo(ParseFirmwareTypeFromParms(imageOldValueName, imageLocation), imageOldValueName, imageVersion, ChooseDate(imageCIDate, imageDate), imageModels, imageModels);
                    imageInfo.Location = imageLocation;
                    imageInfo.SupportedLanguages = imageLanguages;
                    imageInfo.Size = imageSize;
                }
            }

            return imageInfo;
        }

        /// <summary>
        /// Parses the image date from value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="format">The format.</param>
        /// <returns></returns>
        public static DateTime ParseImageDateFromValue(string value, string format)
        {
            // Tries the exact format with the en-US culture first, then falls back to a general
            // DateTime.TryParse. It returns DateTime.MinValue when both fail, null included,
            // because the exception from ParseExact is caught.
            DateTime outDate = DateTime.MinValue;
            try
            {
                outDate = DateTime.ParseExact(value, format, new CultureInfo("en-US", false));
            }
            catch (Exception)
            {
                DateTime potentialDate;
                if (DateTime.TryParse(value, out potentialDate))
                {
                    outDate = potentialDate;
                }
            }

            return outDate;
        }

        /// <summary>
        /// Chooses the date.
        /// </summary>
        /// <param name="ciDateCode">The ci date code.</param>
        /// <param name="dateCode">The date code.</param>
        /// <returns></returns>
        private static DateTime ChooseDate(DateTime ciDateCode, DateTime dateCode)
        {
            // A CI date that differs from DateTime.MinValue is taken as given and preferred;
            // otherwise the plain date is returned, which may itself be MinValue.
            if (!ciDateCode.Equals(DateTime.MinValue))
            {
                return ciDateCode;
            }
            else
            {
                return dateCode;
            }
        }

        /// <summary>
        /// Tries the parse image attribute.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="attr">The attr.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static bool TryParseImageAttribute(string line, out string attr, out string value)
        {
            bool successful = false;
            attr = string.Empty;
            value = string.Empty;

            //for some reason the last modified date contain an extra "="
            char[] equalSeparator = { '=' };
            // Splitting on every "=" means a line with a second "=" produces three parts and is
            // rejected below. "Path = a/b" gives attr "Path" and value "a/b".
            string[] keyValue = line.Split(equalSeparator);

            if (keyValue.Length == 2)
            {
                successful = true;
                attr = keyValue[0].ToString().Trim();
                value = keyValue[1].ToString().Trim();
            }
            return successful;
        }

        /// <summary>
        /// Determines whether the specified line is beginning of next image.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns></returns>
        private static bool IsBeginningOfNextImage(string line)
        {
            // Callers trim lines first, so leading spaces before "[" still mark a section start.
            return line.StartsWith("[");
        }

        /// <summary>
        /// Determines whether the specified line is comment.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns></returns>
        private static bool IsComment(string line)
        {
            // Comment detection also runs on trimmed lines, so an indented ";" counts as a
            // comment.
            return line.StartsWith(";");
        }

        /// <summary>
        /// Determines whether [is blank] [the specified line].
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns></returns>
        private static bool IsBlank(string line)
        {
            // Because lines are trimmed, a whitespace-only line also counts as blank.
            return line == string.Empty;
        }

        /// <summary>
        /// Determines whether [has all required fields] [the specified firmware ID].
        /// </summary>
        /// <param name="fwID">The fw ID.</param>
        /// <param name="model">The model.</param>
        /// <param name="path">The path.</param>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        private static bool HasAllRequiredFields(string fwID, string model, string path, string version)
        {
            return !string.IsNullOrEmpty(fwID) && !string.IsNullOrEmpty(model) && !string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(version);
        }

        /// <summary>
        /// Parses the model from web index line.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns></returns>
        private static string ParseModelFromWebIndexLine(string line)
        {
            // For "[X]" this returns "X". A line with "[" but no "]" makes the length negative,
            // and Substring throws, which ends the whole index parse.
            return line.Substring(1, line.IndexOf("]") - 1);
        }

        /// <summary>
        /// Parses the type of the firmware from parms.
        /// </summary>
        /// <param name="firmwareID">The firmware ID.</param>
        /// <param name="sourceURL">The source URL.</param>
        /// <returns></returns>
        private static FirmwareType ParseFirmwareTypeFromParms(string firmwareID, string sourceURL)
        {
            // The image name is checked first, and the path is consulted only when the name gives
            // UNKNOWN_FIRMWARE.
            FirmwareType firmwareType = ParseFirmwareTypeFromFirmwareID(firmwareID);
            if (firmwareType == FirmwareType.UNKNOWN_FIRMWARE)
            {
                firmwareType = ParseFirmwareTypeFromSourceURL(sourceURL);
            }

            return firmwareType;
        }

        /// <summary>
        /// Parses the type of the firmware from firmware ID.
        /// </summary>
        /// <param name="firmwareID">The firmware ID.</param>
        /// <returns></returns>
        private static FirmwareType ParseFirmwareTypeFromFirmwareID(string firmwareID)
        {
            FirmwareType firmwareType = FirmwareType.UNKNOWN_FIRMWARE;

            if (firmwareID != null)
            {
                // Matches the extension anywhere in the name with a case-sensitive test, in this
                // order, so a name holding both ".dld" and ".rfu" counts as network firmware.
                if (firmwareID.Contains(".dld"))
                {
                    firmwareType = FirmwareType.NETWORK_FIRMWARE;
                }
                else if (firmwareID.Contains(".rfu") || firmwareID.Contains(".wja"))
                {
                    firmwareType = FirmwareType.PRINTER_FIRMWARE;
                }
                else if (firmwareID.Contains(".bdl"))
                {
                    firmwareType = FirmwareType.NET_MFP;
                }                
            }

            return firmwareType;
        }

        /// <summary>
        /// Parses the type of the firmware from source URL.
        /// </summary>
        /// <param name="sourceURL">The source URL.</param>
        /// <returns></returns>
        private static FirmwareType ParseFirmwareTypeFromSourceURL(string sourceURL)
        {
            FirmwareType firmwareType = FirmwareType.UNKNOWN_FIRMWARE;

            if (sourceURL != null)
            {
                // The path can only give network or printer firmware; NET_MFP is recognized only
                // from the name.
                if (sourceURL.Contains("jetdirect"))
                {
                    firmwareType = FirmwareType.NETWORK_FIRMWARE;
                }
                else if (sourceURL.Contains("pfirmware"))
                {
                    firmwareType = FirmwareType.PRINTER_FIRMWARE;
                }
            }

            return firmwareType;
        }
        #endregion
    }   //  class FirmwareImageInfoFactory 
} // namespace DataObjects
