/*
 * Tests check the language-id converter, reading an XML profile and prefixing its grammar files,
 * and attribute lookup by name. These tests and the others set static settings such as
 * ReportingGrammarPath, which is why the assembly turns off parallel test runs.
 */
using System.IO;
using System.Xml.Serialization;
using SpeechMagic.Interop.SmIa;
using SpeechMagic.SMApi;
using Velneto.RISr2.r2Common.Reporting;
using Velneto.RISr2.r2SmControl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace r2SmControl.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void ConverterMapsIdsAndFallsBackToUsEnglish()
        {
            Converter converter = new Converter();
            // A mapped language converts directly, undefined becomes unknown, and an unmapped one
            // such as Greek falls back to US English.
            Assert.Equal(LanguageId.LANGUAGE_DEU_DEU, converter.SMLANGUAGEIDToLanguageId(SMLANGUAGEID.SM_German_Germany));
            Assert.Equal(LanguageId.LANGUAGE_UNKNOWN, converter.SMLANGUAGEIDToLanguageId(SMLANGUAGEID.SM_Undefined));
            Assert.Equal(LanguageId.LANGUAGE_ENU_USA, converter.SMLANGUAGEIDToLanguageId(SMLANGUAGEID.SM_Greek_Greece));
        }

        [Fact]
        public void ProfileIsReadFromXmlAndItsGrammarsArePrefixed()
        {
            string xml = "<SMProfile><Language>4</Language><Context>Radiology</Context><InputChannel><type>2</type></InputChannel>"
                + "<CommandRecognizer>true</CommandRecognizer><commandGrammars><string>cmd.grm</string></commandGrammars>"
                + "<dictationGrammars><string>dict.grm</string><string>nav.grm</string></dictationGrammars></SMProfile>";
            SMProfile profile = (SMProfile)new XmlSerializer(typeof(SMProfile)).Deserialize(new StringReader(xml));
            // The path is put in front of each name as given, so the trailing slash is what
            // separates folder from file: /grammars/ plus cmd.grm gives /grammars/cmd.grm.
            ReportingSettings.ReportingGrammarPath = "/grammars/";

            profile.prefixGrammarFiles();

            Assert.Equal("Radiology", profile.Context);
            Assert.Equal(2, profile.InputChannel.type);
            Assert.True(profile.CommandRecognizer);
            Assert.Equal(new[] { "/grammars/cmd.grm" }, profile.commandGrammars);
            Assert.Equal(new[] { "/grammars/dict.grm", "/grammars/nav.grm" }, profile.dictationGrammars);
        }

        [Fact]
        public void AttributeValueIsFoundWhateverItsCase()
        {
            SSemanticAttribute[] attributes = { new SSemanticAttribute { name = "ID", value = 1060 }, new SSemanticAttribute { name = "key", value = "K1" } };
            // The lookup ignores case, so id finds the ID attribute with 1060, and a name that is
            // not there gives null.
            Assert.Equal(1060, Helper.GetAttributeValue("id", attributes));
            Assert.Null(Helper.GetAttributeValue("name", attributes));
        }
    }
}
