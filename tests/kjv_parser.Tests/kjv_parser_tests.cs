/*
 * tests that run the parser as its own process on a temp folder holding a KJV12.TXT, capture what
 * it prints, then compare the XML files it leaves there; each test calls Run first and reads the
 * files from the folder it returns
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace kjv_parser.Tests
{
	public class kjv_parser_tests
	{
		private const string HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

		// Main keeps its state in static fields, so each run is the built program in its own
		// process, on a temp folder holding the given KJV12.TXT
		private static string Run(string text, out string echo)
		{
			// a random folder name gives each run a fresh folder, so no file from an earlier run
			// can pass an assertion
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "KJV12.TXT"), text);

			ProcessStartInfo start = new ProcessStartInfo("dotnet");
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "kjv_parser.dll"));
			start.ArgumentList.Add(folder);
			start.RedirectStandardOutput = true;
			using (Process program = Process.Start(start))
			{
				// reading all output before WaitForExit keeps a full output pipe from blocking the
				// child while we wait on it
				echo = program.StandardOutput.ReadToEnd();
				program.WaitForExit();
				// a nonzero exit fails the test before any file is read
				Assert.Equal(0, program.ExitCode);
			}
			return folder;
		}

		[Fact]
		public void WritesOneFilePerBookAndTheIndex()
		{
			string[] names = { "Genesis", "Exodus", "Leviticus", "Numbers", "Deuteronomy", "Joshua", "Judges", "Ruth", "1 Samuel", "2 Samuel" };
			// the indented line must join its verse with one space, the blank line and the "x"
			// line must leave no trace, and "BOOK 02" in capitals must still open Exodus, as the
			// index expects
			string text = "Book 01 Genesis\n\n001:001 In the beginning God created\n        the heaven and the earth.\n001:002 And the earth was without form.\nx\n002:001 Thus the heavens were finished.\nBOOK 02 Exodus\n001:001 Now these are the names.\n";
			// books 3 to 10 are added so a two-digit number, 10, is checked too
			for (int book = 3; book <= 10; book++)
				text += "Book " + book.ToString("00") + " " + names[book - 1] + "\n001:001 Verse of book " + book + ".\n";

			string folder = Run(text, out string echo);

			// the program is expected to echo the input text unchanged
			Assert.Equal(text, echo);
			Assert.Equal(HEADER + "<BOOK1><BOOKNAME>Genesis</BOOKNAME><SECTIONS>"
				+ "<SECTION id =\"001\"><VERSES><VERSE id =\"001\"><TEXT>In the beginning God created the heaven and the earth.</TEXT></VERSE>"
				+ "<VERSE id =\"002\"><TEXT>And the earth was without form.</TEXT></VERSE></VERSES></SECTION>"
				+ "<SECTION id =\"002\"><VERSES><VERSE id =\"001\"><TEXT>Thus the heavens were finished.</TEXT></VERSE></VERSES></SECTION>"
				+ "</SECTIONS></BOOK1>", File.ReadAllText(Path.Combine(folder, "book1.xml")));
			Assert.Equal(HEADER + "<BOOK10><BOOKNAME>2 Samuel</BOOKNAME><SECTIONS>"
				+ "<SECTION id =\"001\"><VERSES><VERSE id =\"001\"><TEXT>Verse of book 10.</TEXT></VERSE></VERSES></SECTION>"
				+ "</SECTIONS></BOOK10>", File.ReadAllText(Path.Combine(folder, "book10.xml")));
			string index = HEADER + "<KJV>";
			for (int book = 1; book <= 10; book++)
				index += "<BOOK><BOOKID>BOOK" + book + "</BOOKID><BOOKNAME>" + names[book - 1] + "</BOOKNAME></BOOK>";
			Assert.Equal(index + "</KJV>", File.ReadAllText(Path.Combine(folder, "index.xml")));
			// ten book lines give exactly ten book files
			Assert.False(File.Exists(Path.Combine(folder, "book11.xml")));
		}

		[Fact]
		public void EmptyTextWritesAnEmptyIndexAndNoBook()
		{
			// an empty text, and one of only skipped lines, hold no book line
			foreach (string text in new[] { "", "\n \n" })
			{
				string folder = Run(text, out _);

				// with no book line the index is still written, holding an empty KJV element
				Assert.Equal(HEADER + "<KJV></KJV>", File.ReadAllText(Path.Combine(folder, "index.xml")));
				Assert.False(File.Exists(Path.Combine(folder, "book1.xml")));
			}
		}
	}
}
