/*
 * Converts a plain-text Bible file into one XML file per book, plus an index.xml that lists every
 * book's id and name. Main reads KJV12.TXT line by line and classifies each line as a book
 * heading, a verse start, continuation text or an ignored line. Each kind of line then drives
 * static writer methods. These methods share one output writer, one index writer and flags
 * recording which verse and section tags are still open. Those flags let each new book, section or
 * verse close the previous element before opening its own.
 */
using System;
using System.IO;

namespace kjv_parser
{
	class kjv_parser
	{
		private const string ENCODING	= "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
		private const string ROOT		= "<KJV>";
		private const string END_ROOT	= "</KJV>";
		private const string BOOKNAME	= "<BOOKNAME>";
		private const string SECTIONS	= "<SECTIONS>";
		private const string END_SECTIONS = "</SECTIONS>";
		private const string SECTION	= "<SECTION id =\"";
		private const string END_SECTION = "</SECTION>";
		private const string VERSES		= "<VERSES>";
		private const string END_VERSES	= "</VERSES>";
		private const string BOOK		= "<BOOK";
		private const string END_BOOK	= "</BOOK";
		private const string END_BOOKNAME = "</BOOKNAME>";
		private const string VERSE		= "<VERSE id =\"";
		private const string END_VERSE	= "</VERSE>";
		private const string TEXT		= "<TEXT>";
		private const string END_TEXT	= "</TEXT>";
		private const string BOOKID		= "<BOOKID>";
		private const string BOOKID_END	= "</BOOKID>";

		/// <summary>
		/// Numbers books from 1 and is placed into both the per-book tag name and the index id, so
		/// the first book becomes BOOK1 in both files.
		/// </summary>
		private static int bookCount	= 0;
		private static int verseCount	= 0;
		private static int lineCount	= 0;

		/// <summary>
		/// Tracks whether a TEXT/VERSE pair is still open, so it can be closed before the next
		/// verse or book starts.
		/// </summary>
		private static bool verseTagOpen = false;
		private static bool sectionTagOpen = false;

		/// <summary>
		/// Holds the three-character section prefix of the last verse, so a new SECTION is opened
		/// only when that prefix changes.
		/// </summary>
		private static string oldSectionRef = "";

		private static StreamWriter writer;
		private static StreamWriter indexer;

		private static string oldVerseRef;

		enum ELEMENT : int
		{
			IS_EOF				= -1,
			IS_SOMETHING_ELSE	= 0,
			IS_BOOK				= 1,
			IS_VERSE			= 2,
			IS_IGNORED			= 3
		}

		private static bool bookStart = false;

		static void Main(string[] args)
		{
			int outputFilesSplit = 0;

			// the first argument names the folder that holds KJV12.TXT and receives the XML files
			string folder = args.Length > 0 ? args[0] : "C:\\Bible\\kjv12";
			string filename = Path.Combine(folder, "KJV12.TXT");

			using (StreamReader sr = File.OpenText(filename))
			{
				string s;

				OpenIndexFile(Path.Combine(folder, "index.xml"));

				while ((s = sr.ReadLine()) != null)
				{
					lineCount++;
					Console.WriteLine(s);
					switch (IsChapterOrVerse(s))
					{
						case ELEMENT.IS_BOOK:
						{
							// On the first heading this flips to true and only opens a file. On
							// each later heading it flips to false, so the previous book is closed
							// first and the flag is then forced back to true.
							bookStart = !bookStart;
							if (!bookStart)
							{
								if (verseTagOpen)
								{
									verseTagOpen = false;
									CloseVerse();
								}
								CloseBook();

								// write contents to output file
								// new output file?
								CloseOutputFile();
								bookStart = true;
							}

							if (bookStart)
							{
								// create bookX.txt
								OpenOutputFile(Path.Combine(folder, "book" + (++outputFilesSplit) + ".xml"));
								// output the "book" opening tags
								bookCount++;
								WriteBook(s);
							}
							break;
						}
						case ELEMENT.IS_VERSE:
						{
							if (verseCount > 0)
							{
								if (verseTagOpen)
								{
									CloseVerse();
									verseTagOpen = false;
								}
							}
							WriteVerseTag(s);
							// Skips the eight-character reference prefix that WriteVerseTag has
							// already parsed. For "001:002 And the earth" the text written is "And
							// the earth".
							WriteVerse(s.Substring(8, s.Length - 8));
							verseTagOpen = true;
							verseCount++;
							break;
						}
						case ELEMENT.IS_SOMETHING_ELSE:
						{
							WriteVerse(s);
							break;
						}
						case ELEMENT.IS_IGNORED:
						{
							break;
						}
					}
				}
				// Closes the last book, which no later heading will close. CloseVerse runs here
				// without checking verseTagOpen.
				if (bookCount > 0)
				{
					CloseVerse();
					CloseBook();
					CloseOutputFile();
				}
				CloseIndexFile();
			}
		}

		// Create the output file to receive the data and write the standard XML
		// header
		private static void OpenOutputFile(string filePath)
		{
			writer = File.CreateText(filePath);
			writer.Write(ENCODING);
		}

		// Create the index file to receive the data and write the standard XML
		// header
		private static void OpenIndexFile(string filePath)
		{
			indexer = File.CreateText(filePath);
			indexer.Write(ENCODING);
			indexer.Write(ROOT);
		}

		private static void CloseIndexFile()
		{
			indexer.Write(END_ROOT);
			indexer.Close();
		}

		// Write out the opening tags for a book
		private static void WriteBook(string chapterLine)
		{
			writer.Write(BOOK + bookCount + ">");
			// The index gets a plain BOOK element, while the book file uses a numbered tag such as
			// BOOK3.
			indexer.Write("<BOOK>");
			indexer.Write(BOOKID);
			indexer.Write("BOOK" + bookCount);
			indexer.Write(BOOKID_END);
			writer.Write(BOOKNAME);
			indexer.Write(BOOKNAME);

			// strip out the numbering that visualbible inserts
			int adjustForBook = 0;
			if (bookCount > 9) 
				adjustForBook = 1;

			// Strips 8 characters for books 1 through 99: 1+7-0 for book 1, and 2+7-1 for book 10.
			// From book 100 it strips 9.
			int chapterStrip = bookCount.ToString().Length + 7 - adjustForBook;
			string bookName = chapterLine.Substring(chapterStrip, chapterLine.Length - chapterStrip);

			writer.Write(bookName);
			indexer.Write(bookName);
			writer.Write(END_BOOKNAME);
			indexer.Write(END_BOOKNAME);
			writer.Write(SECTIONS);
		}

		private static void WriteVerse(string verseLine)
		{
			// trim out any leading formatting marks
			if (verseTagOpen)
				verseLine = " " + verseLine.TrimStart();

			writer.Write(verseLine);
		}

		private static void WriteVerseTag(string verseRef)
		{
			// Expects the section in characters 0-2 and the verse number in characters 4-6. For
			// "001:002 ..." this gives section "001" and verse "002".
			string section = verseRef.Substring(0,3);
			verseRef = verseRef.Substring(4,3);

			// pour in some unnecessary ( but convenient for the app ) structure.
			if (oldSectionRef == "" || oldSectionRef != section)
			{
				if (sectionTagOpen)
				{
					writer.Write(END_VERSES);
					writer.Write(END_SECTION);
					sectionTagOpen = false;
				}

				writer.Write(SECTION + section + "\">");
				writer.Write(VERSES);
				oldSectionRef = section;
				sectionTagOpen = true;
			}

			writer.Write(VERSE + verseRef + "\">");
			writer.Write(TEXT);
			
			oldVerseRef = verseRef;
		}

		// there are three little fella's involved here
		// chapter ( should officially return chapter for text )
		// verse ( self explanatory )
		// everything else

		// this algorithm is very simple because of the nature of the text document
		private static ELEMENT IsChapterOrVerse(string inputLine)
		{
			ELEMENT isElement = ELEMENT.IS_IGNORED;

			if (inputLine.Length > 0)
			{
				// A line counts as a book heading when its first four characters, upper-cased, are
				// BOOK. A single-character line is ignored even if it is a digit.
				if (inputLine.Length >= 4 && inputLine.Substring(0,4).ToUpper().Contains("BOOK"))
				{
					isElement = ELEMENT.IS_BOOK;
				}
				else if (inputLine.Length == 1)
				{
					isElement = ELEMENT.IS_IGNORED;
				}
				else if (int.TryParse(inputLine.Substring(0,1), out _))
				{
					isElement = ELEMENT.IS_VERSE;
				}
				else
					isElement = ELEMENT.IS_SOMETHING_ELSE;
			}
			return isElement;
		}

		private static void CloseBook()
		{
			// Resets oldSectionRef so that the next book's first verse always opens a new SECTION,
			// even if its prefix matches.
			if (sectionTagOpen)
			{
				writer.Write(END_VERSES);
				writer.Write(END_SECTION);
				oldSectionRef = "";
				sectionTagOpen = false;
			}

			writer.Write(END_SECTIONS);
			writer.Write(END_BOOK + bookCount + ">");
			indexer.Write("</BOOK>");
		}

		private static void CloseVerse()
		{
			writer.Write(END_TEXT);
			writer.Write(END_VERSE);
			oldVerseRef = "";
		}

		private static void CloseOutputFile()
		{
			writer.Close();
		}
	}
}
