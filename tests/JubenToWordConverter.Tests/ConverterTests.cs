/*
 * Runs JubenToWordConverter over the template copied next to the test assembly and reads back the
 * innermost content controls of the result as (tag name, text) pairs. The first test checks every
 * field of the default script, in order; the second checks what happens to placeholders when parts
 * are missing or empty; the third runs the built program in a folder holding sbt.txt and reads the
 * Juben.docx it writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using WordDocumentGenerator.Library;
using Xunit;

namespace JubenToWordConverter.Tests
{
    public class ConverterTests
    {
        private static readonly string Template = Path.Combine(AppContext.BaseDirectory, "JubenTemplate.docx");

        /// <summary>
        /// Maps a scene param's Type to the tag of the control its text ends up in; the indexer
        /// throws for any other Type, so the default script may use only these six.
        /// </summary>
        private static readonly Dictionary<string, string> TagOfType = new Dictionary<string, string>
        {
            ["action"] = "ActionText", ["character"] = "ParamCharacter", ["parenthetical"] = "ParamParenthetical",
            ["dialogue"] = "ParamDialogue", ["transitionleft"] = "ParamTransitionLeft", ["transitionright"] = "ParamTransitionRight"
        };

        // The innermost content controls of a document in order, as (tag name, text shown).
        private static List<(string, string)> Fields(byte[] docx)
        {
            using (var document = WordprocessingDocument.Open(new MemoryStream(docx), false))
            {
                // Keeping only controls with no control inside skips containers, so each cloned
                // row counts once. The name is the tag's text before ':', as GetTagValue splits
                // it. Breaks become "\n", reversing SetContentOfContentControl: "雨。\n\n夜。" is
                // written as Text, Break, empty Text, Break, Text and read back unchanged.
                return document.MainDocumentPart.Document.Body.Descendants<SdtElement>()
                    .Where(sdt => !sdt.Descendants<SdtElement>().Any())
                    .Select(sdt => (sdt.SdtProperties.GetFirstChild<Tag>().Val.Value.Split(':')[0],
                        string.Concat(sdt.Descendants().Select(e => e is Text text ? text.Text : e is Break ? "\n" : ""))))
                    .ToList();
            }
        }

        private static byte[] Convert(Juben juben)
        {
            var generationInfo = new DocumentGenerationInfo { DataContext = juben, TemplateData = File.ReadAllBytes(Template) };
            return new JubenToWordConverter(generationInfo).GenerateDocument();
        }

        [Fact]
        public void DefaultScriptFillsTheTemplate()
        {
            Juben juben = Juben.getDefault();
            Cover cover = juben.Cover;
            var expected = new List<(string, string)>
            {
                ("Name", cover.Name), ("Author", cover.Author), ("Source", cover.Source), ("Type", cover.Type),
                ("Style", cover.Style), ("Date", cover.PublishDate), ("Contact", cover.Contact),
                ("Copyright", cover.Copyright), ("ShortSummary", juben.Summary.ShortSummary)
            };
            // Expected entries follow document order: cover, summary, summary params, actors,
            // scenes, note.
            expected.AddRange(juben.Summary.Params.Select(param => ("ActionText", param.Text)));
            foreach (Actor actor in juben.Actors)
                expected.AddRange(new[] { ("ActorSummary", actor.ActorSummary), ("ActorDescription", actor.ActorDescription) });
            foreach (Scene scene in juben.Scenes)
            {
                expected.AddRange(new[] { ("SceneNumber", scene.SceneNumber.ToString()), ("SceneTitle", scene.SceneTitle) });
                // Each scene adds its number and title, then one row per param in list order; this
                // holds because clones are inserted before the original row.
                expected.AddRange(scene.Params.Select(param => (TagOfType[param.Type], param.Text)));
            }
            expected.AddRange(juben.Note.Params.Select(param => ("ActionText", param.Text)));

            var fields = Fields(Convert(juben));

            // Comparing whole lists means any extra, missing or reordered control fails the test.
            Assert.Equal(expected, fields);
            // These checks make sure the default script really covers a parenthetical and both
            // kinds of transition.
            Assert.Contains(("ParamParenthetical", "(迟疑)"), fields);
            Assert.Contains(("ParamTransitionLeft", "淡入"), fields);
            Assert.Contains(("ParamTransitionRight", "淡出"), fields);
        }

        [Fact]
        public void MissingOrEmptyPartsKeepPlaceholdersOrDropTheirControls()
        {
            // 'transition' is not a key of TagOfType, so this param is the unknown Type. The JSON
            // has no Cover.
            var fields = Fields(Convert(Juben.getFromJsonStr(
                "{'Summary':{'ShortSummary':'梗概'},'Actors':[],'Scenes':[{'SceneNumber':0,'SectionName':'','SceneTitle':'场景'," +
                "'Params':[{'Type':'transition','Text':'未知'}]}],'Note':{}}")));

            // No Cover: its placeholders stay as in the template.
            Assert.Equal(Fields(File.ReadAllBytes(Template)).Take(8), fields.Take(8));
            // The summary without params keeps ShortSummary and drops its param row; no actors leave
            // an empty section; the scene numbered 0 and with an empty SectionName loses both
            // controls; the param of an unknown Type keeps an empty row; the note without params
            // drops its row.
            Assert.Equal(new[] { ("ShortSummary", "梗概"), ("JubenActors", ""), ("SceneTitle", "场景"), ("ParamScene", ""),
                ("JubenNote", "") }, fields.Skip(8));
        }

        [Fact]
        public void ProgramWritesTheDocumentOfSbtTxt()
        {
            // The program reads sbt.txt from its working directory and writes Juben.docx there, so
            // it runs in a fresh folder.
            string folder = Directory.CreateTempSubdirectory().FullName;
            // "\\n" puts a backslash-n escape into the JSON, so the action text contains two
            // newlines.
            File.WriteAllText(Path.Combine(folder, "sbt.txt"),
                "{'Cover':{'Name':'雨夜'},'Scenes':[{'SceneNumber':3,'SceneTitle':'内景','Params':[{'Type':'action','Text':'雨。\\n\\n夜。'}]}]}");
            string program = Path.Combine(AppContext.BaseDirectory, "JubenToWordConverter.dll");
            // Console.ReadKey needs a terminal, which script gives it.
            var startInfo = new ProcessStartInfo("script", new[] { "-qec", "dotnet " + program, "/dev/null" })
            {
                WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            using (var process = Process.Start(startInfo))
            {
                string output = string.Empty;
                while (!output.Contains("Press any key"))
                {
                    // Read returns -1 at end of stream, so a program that exits without prompting
                    // fails here instead of looping forever.
                    int character = process.StandardOutput.Read();
                    Assert.NotEqual(-1, character);
                    output += (char)character;
                }
                // The key reaches the program through the pseudo-terminal, which lets ReadKey
                // return and the program exit.
                process.StandardInput.Write("x");
                process.StandardInput.Flush();
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
                Assert.Contains("Created Juben.docx from template", output);
            }

            var fields = Fields(File.ReadAllBytes(Path.Combine(folder, "Juben.docx")));
            Assert.Contains(("Name", "雨夜"), fields);
            Assert.Contains(("SceneNumber", "3"), fields);
            // Shows that the escaped newlines reach the document as breaks and read back
            // unchanged.
            Assert.Contains(("ActionText", "雨。\n\n夜。"), fields);
        }
    }
}
