/*
 * Tests helpers that need no database. These cover the XML round trip and copy of
 * SerialNumberFilters, reading a CertifcateRequestInformation from policy labels, and small string
 * and address checks on DataObjectsHelper and BaseDataObjects.
 */
using System;
using System.Collections.Generic;
using Common;
using DataObjects;
using PolicyFramework;
using Xunit;

namespace DataObjects.Tests
{
    public class HelperTests
    {
        [Fact]
        public void SerialNumberFiltersReadWriteAndCopyTheirEntries()
        {
            SerialNumberFilters filters = new SerialNumberFilters();
            Assert.False(filters.Contains("CN1"));
            // FromXML trims each entry and drops repeats, so " CN1 ", "CN2" and "CN1" leave CN1
            // and CN2, which ToXML writes back in that order.
            filters.FromXML("<SerialNumbers><SerialNumber> CN1 </SerialNumber><SerialNumber>CN2</SerialNumber><SerialNumber>CN1</SerialNumber></SerialNumbers>");
            Assert.True(filters.Contains("CN1"));
            Assert.Equal("<SerialNumbers><SerialNumber>CN1</SerialNumber><SerialNumber>CN2</SerialNumber></SerialNumbers>", filters.ToXML());

            List<string> serialNumbers;
            // A list with no entries returns false and sets the out list to null.
            Assert.False(filters.TryGetSerialNumbers("<SerialNumbers></SerialNumbers>", out serialNumbers));
            Assert.Null(serialNumbers);

            // The copy holds its own entries: the Clear on filters further down still leaves CN1
            // in copy.
            SerialNumberFilters copy = new SerialNumberFilters(filters);
            Assert.True(copy.Contains("CN2"));
            Assert.Equal(filters.Entries, copy.Entries);

            // RemoveIfPresent returns true only while the entry exists.
            Assert.True(filters.RemoveIfPresent("CN1"));
            Assert.False(filters.RemoveIfPresent("CN1"));
            filters.Clear();
            Assert.False(filters.Contains("CN2"));
            Assert.True(copy.Contains("CN1"));
        }

        /// <summary>
        /// The item id serves as both the ItemId and the Name of the label, and the value is stored
        /// as plain text with unknown content and type.
        /// </summary>
        private static PolicyLabel Label(string itemId, string value)
        {
            LabelValue labelValue = new LabelValue(ValueContentsType.unknown, ValueTypeType.unknown);
            labelValue.Value = value;
            return new PolicyLabel { ItemId = new ItemId(itemId), Name = itemId, Value = labelValue };
        }

        [Fact]
        public void ACertificateRequestIsReadFromThePolicyLabels()
        {
            Policy policy = new Policy();
            policy.PolicyLabels.Add(Label("PLCertificateRequestCreator", "device"));
            policy.PolicyLabels.Add(Label("PLCertificateCreator", "Enterprise"));
            policy.PolicyLabels.Add(Label("PLCertificateAuthorityServer", "ca1"));
            policy.PolicyLabels.Add(Label("PLCertificateAuthorityName", "Issuing CA"));
            policy.PolicyLabels.Add(Label("PLCommonName", "printer"));
            policy.PolicyLabels.Add(Label("PLKeyLength", "2048"));
            policy.PolicyLabels.Add(Label("PLSan", "true"));

            // Creator "device" sets DeviceGeneratedCsr and "Enterprise" sets EnterpriseCa. The
            // server and CA name are joined with a backslash, and the key length is parsed from
            // its text.
            CertifcateRequestInformation cri = new CertifcateRequestInformation(policy);
            Assert.True(cri.DeviceGeneratedCsr);
            Assert.True(cri.EnterpriseCa);
            Assert.False(cri.SymantecCa);
            Assert.Equal("ca1\\Issuing CA", cri.CertificateAuthorityName);
            Assert.Equal("printer", cri.CommonName);
            Assert.Equal(2048, cri.KeyLength);
            // a device generated request adds no SAN; a missing label reads as empty
            Assert.False(cri.AddSAN);
            Assert.Equal(string.Empty, cri.TemplateName);
        }

        [Fact]
        public void SmallHelpersBuildNamesAndCheckAddresses()
        {
            // Items are joined with commas and no trailing separator, and an empty list gives an
            // empty string.
            Assert.Equal("a,b,c", DataObjectsHelper.BuildStringFromListOfStrings(new List<string> { "a", "b", "c" }));
            Assert.Equal(string.Empty, DataObjectsHelper.BuildStringFromListOfStrings(new List<string>()));

            DataObjectsHelper helper = new DataObjectsHelper();
            // The original name is kept as a prefix, and a name of 100 characters is cut so the
            // result stays under the limit of 80.
            Assert.StartsWith("Group", helper.CreateDeletedName("Group", 80));
            string cut = helper.CreateDeletedName(new string('x', 100), 80);
            Assert.True(cut.Length < 80);
            Assert.StartsWith("xxx", cut);

            BaseDataObjects o = new BaseDataObjects();
            // When the flag is false, text is cut silently. When it is true, text that is too long
            // throws ExceptionDatabase, while text within the limit passes unchanged; the password
            // variant behaves the same way.
            Assert.Equal("abc", o.TruncateString(3, "abcdef", false, "test"));
            Assert.Equal("abc", o.TruncateString(5, "abc", true, "test"));
            Assert.Throws<LocksmithCore.ExceptionDatabase>(() => o.TruncateString(3, "abcdef", true, "test"));
            Assert.Equal("ab", o.TruncateStringForPassWord(2, "abcdef", false, "test"));
            Assert.Throws<LocksmithCore.ExceptionDatabase>(() => o.TruncateStringForPassWord(2, "abcdef", true, "test"));
            // Twelve hex digits with surrounding spaces are accepted as a MAC address, while the
            // colon-separated form is rejected.
            Assert.True(o.IsMacAddressValid(" 001122334455 "));
            Assert.False(o.IsMacAddressValid("00:11:22:33:44:55"));
            // Both IPv4 and IPv6 literals pass, but a bare name is not an IP address.
            Assert.True(o.IsIpAddressValid("10.0.0.1"));
            Assert.True(o.IsIpAddressValid("fe80::1"));
            Assert.False(o.IsIpAddressValid("printer"));
            Assert.True(o.IsHostNameValid("printer.example.invalid"));
            // A dotted host name passes, while a space or a '!' makes the name invalid.
            Assert.False(o.IsHostNameValid("bad host!"));
        }
    }
}
