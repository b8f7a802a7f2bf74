using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;


namespace CALBEREL.Atlas.AIStudio
{
	/// <summary>
	/// A single phrase segment in a diarized transcription, with speaker attribution and timing.
	/// </summary>
	[DataContract]
	public class TranscriptionPhrase
	{
		/// <summary>
		/// Gets or sets the transcribed text for this segment.
		/// </summary>
		[DataMember]
		public string Text { get; set; }

		/// <summary>
		/// Gets or sets the speaker identifier (1 = Agent, 2 = Caller).
		/// </summary>
		[DataMember]
		public int? Speaker { get; set; }

		/// <summary>
		/// Gets or sets the offset in milliseconds from the beginning of the audio.
		/// </summary>
		[DataMember]
		public int? OffsetMs { get; set; }

		/// <summary>
		/// Gets or sets the duration in milliseconds of this phrase segment.
		/// </summary>
		[DataMember]
		public int? DurationMs { get; set; }
	}

	/// <summary>
	/// Contains the result of an audio transcription operation.
	/// </summary>
	[DataContract]
	[KnownType( typeof( TranscriptionPhrase ) )]
	public class TranscriptionResult
	{
		/// <summary>
		/// Gets or sets the schema version of this result. Increment when the schema changes.
		/// </summary>
		[DataMember]
		public int Version { get; set; } = 1;

		/// <summary>
		/// Gets or sets a value indicating whether the transcription was successful.
		/// </summary>
		[DataMember]
		public bool Success { get; set; }

		/// <summary>
		/// Gets or sets the transcribed text from the audio.
		/// </summary>
		[DataMember]
		public string TranscribedText { get; set; }

		/// <summary>
		/// Gets or sets the error code if the transcription failed.
		/// </summary>
		[DataMember]
		public TranscriptionErrorCode ErrorCode { get; set; }

		/// <summary>
		/// Sets a custom error message that overrides the default error code message.
		/// </summary>
		public string ErrorMessage
		{
			set { _errorMessage = value; }
		}

		/// <summary>
		/// Serialized even though the public property is write-only, so a custom message survives a
		/// ToJson/FromJson round trip. It is read only for TranscriptionFailed.
		/// </summary>
		[DataMember]
		private string _errorMessage;

		/// <summary>
		/// Gets the human-readable error message for the current result, localized for the specified language.
		/// </summary>
		/// <param name="language">BCP 47 culture code (e.g. "de-DE"). If null or invalid, falls back to English.</param>
		/// <returns>The localized error message, or a default message if unknown.</returns>
		public string GetErrorMessage( string language = null )
		{
			// The UI culture is switched only around the ResX lookups and restored in finally, so
			// the caller's thread culture is unchanged even on an exception. A null language keeps
			// the current culture; an empty or unknown tag gives "en".
			var previousCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			try
			{
				if ( language != null )
					System.Threading.Thread.CurrentThread.CurrentUICulture = GetCultureOrEnglish( language );

				string detail;
				switch ( ErrorCode )
				{
					case TranscriptionErrorCode.TranscriptionDisabled:
					case TranscriptionErrorCode.AIStudioModuleNotActivated:
						detail = ResX.Ids_TranscriptionError_Disabled;
						break;
					case TranscriptionErrorCode.NoTranscriptionAgent:
						detail = ResX.Ids_TranscriptionError_NoAgent;
						break;
					case TranscriptionErrorCode.AIStudioNotConnected:
						detail = ResX.Ids_TranscriptionError_AIStudioNotConnected;
						break;
					case TranscriptionErrorCode.InvalidAudioData:
						detail = ResX.Ids_TranscriptionError_NoAudio;
						break;
					case TranscriptionErrorCode.TranscriptionFailed:
						// A custom message replaces the default text only for this code; for every
						// other code it is ignored.
						detail = string.IsNullOrEmpty( _errorMessage ) ? ResX.Ids_TranscriptionError_Failed : _errorMessage;
						break;
					case TranscriptionErrorCode.JournalEntryNotFound:
						detail = ResX.Ids_TranscriptionError_JournalEntryNotFound;
						break;
					case TranscriptionErrorCode.NoImapId:
						detail = ResX.Ids_TranscriptionError_NoImapId;
						break;
					case TranscriptionErrorCode.AudioRetrievalFailed:
						detail = ResX.Ids_TranscriptionError_AudioRetrievalFailed;
						break;
					case TranscriptionErrorCode.UsageLimitReached:
						detail = ResX.Ids_TranscriptionError_UsageLimitReached;
						break;
					// Covers None and any numeric value outside the enum, such as a code from
					// newer JSON.
					default:
						detail = ResX.Ids_TranscriptionError_Failed;
						break;
				}

				// For example, prefix "Transcription error" and detail "No audio" give
				// "Transcription error - No audio".
				return ResX.Ids_TranscriptionError_Prefix + " - " + detail;
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = previousCulture;
			}
		}

		/// <summary>
		/// Gets or sets the AI Studio job identifier.
		/// </summary>
		[DataMember]
		public string JobId { get; set; }

		/// <summary>
		/// Gets or sets the duration of the audio in milliseconds.
		/// </summary>
		[DataMember]
		public int? AudioDurationMs { get; set; }

		/// <summary>
		/// Gets or sets the processing duration in milliseconds.
		/// </summary>
		[DataMember]
		public int? ProcessingDurationMs { get; set; }

		/// <summary>
		/// Gets or sets the diarized phrases with speaker attribution and timing.
		/// </summary>
		[DataMember]
		public List<TranscriptionPhrase> Phrases { get; set; }

		/// <summary>
		/// Gets a value indicating whether this result has diarized phrase data.
		/// </summary>
		public bool HasDiarization => Phrases != null && Phrases.Count > 0 && Phrases.Any( p => p.Speaker.HasValue );

		/// <summary>
		/// Serializes the transcription result to a JSON string.
		/// </summary>
		/// <returns>The JSON representation of this transcription result.</returns>
		public string ToJson()
		{
			// The serializer writes UTF-8 bytes, which are decoded back into a .NET string.
			var serializer = new DataContractJsonSerializer( typeof( TranscriptionResult ) );
			using ( var stream = new MemoryStream() )
			{
				serializer.WriteObject( stream, this );
				return Encoding.UTF8.GetString( stream.ToArray() );
			}
		}

		/// <summary>
		/// Deserializes a transcription result from a JSON string.
		/// </summary>
		/// <param name="json">The JSON representation of a transcription result.</param>
		/// <returns>The deserialized transcription result.</returns>
		public static TranscriptionResult FromJson( string json )
		{
			var serializer = new DataContractJsonSerializer( typeof( TranscriptionResult ) );
			// A null json throws from GetBytes before deserialization starts. Property
			// initializers do not run during deserialization, so a JSON without Version yields 0.
			using ( var stream = new MemoryStream( Encoding.UTF8.GetBytes( json ) ) )
				return (TranscriptionResult)serializer.ReadObject( stream );
		}

		/// <summary>
		/// Returns the transcription as a plain-text string.
		/// If diarization data is available, speaker labels are included.
		/// </summary>
		/// <param name="language">BCP 47 culture code (e.g. "de-DE") to localize GUI strings. Falls back to English if null or invalid.</param>
		/// <returns>The transcription text, optionally with speaker names.</returns>
		public string GetFormattedText( string language = null )
		{
			// Failed results render as empty text; use GetErrorMessage for them.
			if ( !Success )
			{
				return string.Empty;
			}

			var previousCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			try
			{
				if ( language != null )
					System.Threading.Thread.CurrentThread.CurrentUICulture = GetCultureOrEnglish( language );

				// When diarization exists, TranscribedText is ignored entirely in favour of the
				// phrases.
				if ( string.IsNullOrEmpty( TranscribedText ) && !HasDiarization )
				{
					return ResX.Ids_Transcription_NoMessage;
				}

				if ( !HasDiarization )
				{
					return TranscribedText;
				}

				// Only speakers 1 and 2 get localized labels; any other number gets the
				// unlocalized "Speaker n".
				var speakerLabels = new Dictionary<int, string>
				{
					[1] = ResX.Ids_TranscriptionSpeaker_Agent,
					[2] = ResX.Ids_TranscriptionSpeaker_Caller
				};

				var sb = new StringBuilder();
				int? lastSpeaker = null;

				foreach ( var phrase in Phrases )
				{
					// A label is written only when the speaker changes. Phrases without a speaker
					// stay under the previous label. For example, speakers 1,1,2 give "Agent:",
					// two lines, a blank line, "Caller:", one line.
					if ( phrase.Speaker.HasValue && phrase.Speaker != lastSpeaker )
					{
						if ( sb.Length > 0 )
						{
							sb.AppendLine();
						}

						var label = speakerLabels.TryGetValue( phrase.Speaker.Value, out var name )
							? name
							: $"Speaker {phrase.Speaker.Value}";
						sb.AppendLine( $"{label}:" );
						lastSpeaker = phrase.Speaker;
					}

					// A null Text still produces an empty line.
					sb.AppendLine( phrase.Text );
				}

				// Removes the final newline left by the last AppendLine.
				return sb.ToString().TrimEnd();
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = previousCulture;
			}
		}

		private const string AgentLabelColor = "#216683";   // blue
		private const string CallerLabelColor = "#2A866E";  // green

		/// <summary>
		/// Returns HTML-formatted transcription text with colored speaker names.
		/// If no diarization data is available, returns the plain text encoded as multi-line HTML.
		/// </summary>
		/// <param name="language">BCP 47 culture code (e.g. "de-DE") to localize GUI strings. Falls back to English if null or invalid.</param>
		public string GetFormattedHtml( string language = null )
		{
			if ( !Success )
			{
				return string.Empty;
			}

			var previousCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			try
			{
				if ( language != null )
					System.Threading.Thread.CurrentThread.CurrentUICulture = GetCultureOrEnglish( language );

				if ( string.IsNullOrEmpty( TranscribedText ) && !HasDiarization )
				{
					return WebUtility.HtmlEncode( ResX.Ids_Transcription_NoMessage );
				}

				if ( !HasDiarization )
				{
					// Only "\n" becomes a line break; a "\r" from CRLF text remains in the output
					// as is.
					return WebUtility.HtmlEncode( TranscribedText ?? string.Empty ).Replace( "\n", "<br/>" );
				}

				var speakerLabels = new Dictionary<int, string>
				{
					[1] = ResX.Ids_TranscriptionSpeaker_Agent,
					[2] = ResX.Ids_TranscriptionSpeaker_Caller
				};

				var sb = new StringBuilder();
				int? lastSpeaker = null;

				foreach ( var phrase in Phrases )
				{
					if ( phrase.Speaker.HasValue && phrase.Speaker != lastSpeaker )
					{
						if ( sb.Length > 0 )
						{
							sb.Append( "<br/>" );
						}

						var label = speakerLabels.TryGetValue( phrase.Speaker.Value, out var name )
							? name
							: $"Speaker {phrase.Speaker.Value}";

						// Speakers other than 1 and 2 get an unstyled label.
						var labelColor = phrase.Speaker.Value switch
						{
							1 => AgentLabelColor,
							2 => CallerLabelColor,
							_ => null
						};

						var styleAttr = labelColor != null
							? $" style=\"color:{labelColor}\""
							: "";
						// The localized label is encoded because resource text could contain
						// markup characters.
						sb.Append( $"<strong{styleAttr}>" + WebUtility.HtmlEncode( label ) + ":</strong><br/>" );
						lastSpeaker = phrase.Speaker;
					}

					// Every phrase ends with "<br/>", so the output always ends with one.
					sb.Append( WebUtility.HtmlEncode( phrase.Text ?? string.Empty ) );
					sb.Append( "<br/>" );
				}

				return sb.ToString();
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = previousCulture;
			}
		}

		/// <summary>
		/// Tries to create a CultureInfo from a BCP 47 language tag. Falls back to English.
		/// </summary>
		private static System.Globalization.CultureInfo GetCultureOrEnglish( string language )
		{
			// Only CultureNotFoundException is absorbed; any other exception propagates to the
			// caller.
			try
			{
				if ( !string.IsNullOrEmpty( language ) )
					return new System.Globalization.CultureInfo( language );
			}
			catch ( System.Globalization.CultureNotFoundException )
			{
			}
			return new System.Globalization.CultureInfo( "en" );
		}
	}

	/// <summary>
	/// Error codes for transcription operations.
	/// </summary>
	[DataContract]
	public enum TranscriptionErrorCode
	{
		/// <summary>
		/// Values are serialized as numbers, so renumbering or reusing a value changes the meaning
		/// of stored JSON.
		/// </summary>
		[EnumMember]
		None = 0,

		[EnumMember]
		TranscriptionDisabled = 1,

		[EnumMember]
		NoTranscriptionAgent = 2,

		[EnumMember]
		AIStudioNotConnected = 3,

		[EnumMember]
		TranscriptionFailed = 4,

		[EnumMember]
		InvalidAudioData = 5,

		[EnumMember]
		AIStudioModuleNotActivated = 6,

		[EnumMember]
		JournalEntryNotFound = 7,

		[EnumMember]
		NoImapId = 8,

		[EnumMember]
		AudioRetrievalFailed = 9,

		[EnumMember]
		UsageLimitReached = 10
	}
}
