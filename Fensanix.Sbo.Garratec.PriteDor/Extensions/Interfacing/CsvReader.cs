using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Fensanix.Sbo.Garratec.PriteDor.Extensions.Interfacing {
	/// <summary>
	/// A forward-only reader that can be used to parse CSV or CSV-style files.
	/// </summary>
	public class CsvReader : IEnumerable<String[]> {
		/// <summary>
		/// Provides methods for enumerating resutls from a CsvReader instance.
		/// </summary>
		private class Enumerator : IEnumerator<String[]> {
			/// <summary>
			/// The CSV reader
			/// </summary>
			private CsvReader m_csvReader;


			/// <summary>
			/// Initializes a new instance of the Fensanix.Sbo.Garratec.PriteDor.Extensions.Interfacing.CsvReader.Enumerator class
			/// </summary>
			/// <param name="csvReader">The CSV reader</param>
			public Enumerator(CsvReader csvReader) {
				this.m_csvReader = csvReader;
			}


			#region IEnumerator<String[]> Members

			/// <summary>
			/// The current data.
			/// </summary>
			public String[] Current {
				get; private set;
			}

			#endregion

			#region IEnumerator Members
			/// <summary>
			/// Gets the current data.
			/// </summary>
			Object IEnumerator.Current {
				get { return this.Current; }
			}

			#endregion

			#region IDisposable Members
			/// <summary>
			/// Releases all resources used by this object.
			/// </summary>
			public void Dispose() {
				this.m_csvReader = null;
			}

			#endregion

			#region IEnumerator Members
			/// <summary>
			/// Moves to the next result.
			/// </summary>
			/// <returns>true if there was data, false if not</returns>
			public Boolean MoveNext() {
				// Each call parses one more line from the shared reader, so enumerating twice
				// continues where the previous pass stopped.
				if (this.m_csvReader.Read()) {
					this.Current = this.m_csvReader.Data;
					return true;
				} else {
					this.Current = null;
					return false;
				}
			}

			/// <summary>
			/// Resets the reader (not supported)
			/// </summary>
			/// <exception cref="System.NotSupportedException">Resetting is not supported</exception>
			public void Reset() {
				// The underlying TextReader is forward-only, so there is no position to return to.
				throw new System.NotSupportedException();
			}
			#endregion
		}

		/// <summary>
		/// Represents a CSV reader states when parsing.
		/// </summary>
		private enum ReadState {
			/// <summary>
			/// BeginField keeps leading whitespace in the buffer so an unenclosed field keeps it,
			/// but an encloser discards it.
			/// </summary>
			BeginField,
			ReadingField,
			ReadingEnclosedField,
			ReadingEnclosedFieldEncloser,
			/// <summary>
			/// LineTerminator1 follows a carriage return and waits to swallow an optional line
			/// feed; LineTerminator2 ends the line on the next character.
			/// </summary>
			LineTerminator1,
			LineTerminator2,
			EndOfLine
		}

		/// <summary>
		/// Represents settings used the reader.
		/// </summary>
		public class Settings {
			/// <summary>
			/// The field encloser character.
			/// </summary>
			public Char FieldEncloser = '"';

			/// <summary>
			/// The field separator character.
			/// </summary>
			public Char FieldSeparator = ',';
		}


		private char[] m_readBuf;
		private int m_readBufLen;
		private int m_readBufPos;
		private Settings m_settings;
		private TextReader m_textReader;


		/// <summary>
		/// Initializes a new instance of the Fensanix.Sbo.Garratec.PriteDor.Extensions.Interfacing.CsvReader class
		/// </summary>
		/// <param name="textReader">The text reader</param>
		/// <param name="settings">The reader's settings</param>
		public CsvReader(TextReader textReader, Settings settings) {
			this.m_textReader = textReader;
			this.m_settings = settings;
			// Buffer size must match the count passed to TextReader.Read in Read.
			this.m_readBuf = new char[1024];
		}


		/// <summary>
		/// Gets the parsed data for the current line.
		/// </summary>
		public String[] Data {
			get; private set;
		}


		#region Read
		/// <summary>
		/// Gets an enumerator that enumerates over the data of the current CsvReader.
		/// </summary>
		/// <returns>The enumerator</returns>
		public IEnumerator<String[]> GetEnumerator() {
			return new Enumerator(this);
		}


		/// <summary>
		/// Reads the next row of the CSV file and parses it.
		/// </summary>
		/// <returns>true if there was more data, false if not.</returns>
		public Boolean Read() {
			// Reads one record, consuming characters across buffer refills; returns false when a
			// line yields no fields, which also happens at end of input.
			List<String> fieldList = new List<String>();
			StringBuilder fieldSb = new StringBuilder();
			ReadState readStatus = ReadState.BeginField;

			while (readStatus != ReadState.EndOfLine) {
				if (this.m_readBufPos >= this.m_readBufLen) {
					this.m_readBufLen = this.m_textReader.Read(this.m_readBuf, 0, 1024);

					// End of input stops the loop in whatever state was reached; trailing field
					// handling happens after the loop.
					if (this.m_readBufLen <= 0) {
						break;
					}

					this.m_readBufPos = 0;
				}

				for (Int32 tmpPos = this.m_readBufPos; tmpPos < this.m_readBufLen; tmpPos++) {
					Char tmpChar = this.m_readBuf[tmpPos];

					switch (readStatus) {
						case ReadState.BeginField:
							if (tmpChar == this.m_settings.FieldSeparator) {
								fieldList.Add(fieldSb.ToString());
								fieldSb.Length = 0;
							} else if (tmpChar == this.m_settings.FieldEncloser) {
								fieldSb.Length = 0;
								readStatus = ReadState.ReadingEnclosedField;
							} else if ((tmpChar == '\r' || tmpChar == '\n') && fieldList.Count > 0) {
								// A line that ends right after a separator ends with an empty field.
								fieldList.Add(fieldSb.ToString());
								fieldSb.Length = 0;
								readStatus = tmpChar == '\r' ? ReadState.LineTerminator1 : ReadState.LineTerminator2;
							} else if (tmpChar == '\r' || tmpChar == '\n') {
								// A blank line holds no record and is skipped.
								fieldSb.Length = 0;
							} else if (!Char.IsWhiteSpace(tmpChar)) {
								readStatus = ReadState.ReadingField;
								fieldSb.Append(tmpChar);
							} else {
								fieldSb.Append(tmpChar);
							}

							break;
						case ReadState.ReadingField:
							if (tmpChar == this.m_settings.FieldSeparator) {
								fieldList.Add(fieldSb.ToString());
								fieldSb.Length = 0;
								readStatus = ReadState.BeginField;
							} else if (tmpChar == '\r' || tmpChar == '\n') {
								fieldList.Add(fieldSb.ToString());
								fieldSb.Length = 0;
								readStatus = tmpChar == '\r' ? ReadState.LineTerminator1 : ReadState.LineTerminator2;
							} else {
								fieldSb.Append(tmpChar);
							}

							break;
						case ReadState.LineTerminator1:
							if (tmpChar == '\n') {
								readStatus = ReadState.LineTerminator2;
							} else {
								readStatus = ReadState.EndOfLine;
							}

							break;
						case ReadState.LineTerminator2:
							// This state is entered after the terminator, so the character
							// examined here belongs to the next line and must be re-read.
							readStatus = ReadState.EndOfLine;
							break;
						case ReadState.ReadingEnclosedField:
							if (tmpChar == this.m_settings.FieldEncloser) {
								readStatus = ReadState.ReadingEnclosedFieldEncloser;
							} else {
								fieldSb.Append(tmpChar);
							}

							break;
						case ReadState.ReadingEnclosedFieldEncloser:
							// Two enclosers in a row inside an enclosed field produce one literal
							// encloser, e.g. "a""b" gives a"b.
							if (tmpChar == this.m_settings.FieldEncloser) {
								fieldSb.Append(tmpChar);
								readStatus = ReadState.ReadingEnclosedField;
							} else {
								fieldList.Add(fieldSb.ToString());
								fieldSb.Length = 0;
								if (tmpChar == '\r' || tmpChar == '\n') {
									readStatus = tmpChar == '\r' ? ReadState.LineTerminator1 : ReadState.LineTerminator2;
								} else {
									readStatus = ReadState.BeginField;
								}
							}

							break;
					}

					if (readStatus == ReadState.EndOfLine) {
						// Position is left on the character that ended the line, not past it, so
						// the next Read starts with that character.
						this.m_readBufPos = tmpPos;
						break;
					}
				}

				if (readStatus != ReadState.EndOfLine) {
					this.m_readBufPos = this.m_readBufLen;
				}
			}

			// A field still open at end of input is added here, and so is the empty field after a
			// final separator; an enclosed field without a closing encloser is dropped.
			if (readStatus == ReadState.ReadingField || readStatus == ReadState.ReadingEnclosedFieldEncloser || (readStatus == ReadState.BeginField && fieldList.Count > 0)) {
				fieldList.Add(fieldSb.ToString());
			}

			this.Data = fieldList.ToArray();
			return (this.Data.Length > 0);
		}
		#endregion


		#region System.Collections.IEnumerable Members

		/// <summary>
		/// Gets the enumerator for this class.
		/// </summary>
		/// <returns>The enumerator</returns>
		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}

		#endregion
	}
}
