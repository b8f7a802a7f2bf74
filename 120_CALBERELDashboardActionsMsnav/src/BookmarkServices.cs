/*
 * Produces a bookmark string for a record, either by calling a web service or by encoding it
 * locally. GetBookmark picks the route from the action string's flag. The web service reply's
 * second '|'-separated field becomes the bookmark. The local route packs the table number, marker
 * bytes and the UTF-16 record id, then Base64-encodes and URL-escapes them. Both routes catch
 * exceptions and report failure through Success and messages in an ATOperationResult rather than
 * throwing.
 */
namespace CALBEREL.Dashboard.Actions.Msnav
{
    using System;
    using System.Linq;
    using System.Text;
    using CALBEREL.Atlas;
    using NAVGetBookmark.WebService;

    internal class BookmarkServices
    {
        public static ATOperationResult<string> GetBookmark(ActionString actionString)
        {
            if (!actionString.UseWebserviceToGetBookmark)
            {
                return CalculateBookMark(actionString.TableNo, actionString.ContactId);
            }
            else
            {
                return GetBookMarkByWebservice(actionString);
            }
        }

        private static ATOperationResult<string> GetBookMarkByWebservice(ActionString actionString)
        {
            ATOperationResult<string> result = new ATOperationResult<string>();
            
            result.AddMessage("START - Get bookMark by Webservice");
            try
            {
                string bookMarkData = GetBookmarkDataByWebservice(actionString);

                string bookMark = string.Empty;
                if (TryParseBookMark(bookMarkData, out bookMark))
                {
                    result.Success = true;
                    result.Data = bookMark;
                    result.AddMessage(string.Format("SUCCEEDED - Get bookmark by webservice: {0}", bookMark));
                    return result;
                }
                else
                {
                    result.Success = false;
                    result.AddMessage(string.Format("ERROR - Failed to parse bookmark from BookmarkData (returned from Webservice): '{0}'", bookMarkData));
                }
            }
            catch (Exception exc)
            {
                result.Success = false;
                result.AddMessage(string.Format("ERROR - Get bookmark by Webservice : {0}", exc));
            }
            return result;
        }

        private static string GetBookmarkDataByWebservice(ActionString actionString)
        {
            GetBookmarkSvc bookmarkSvc = new GetBookmarkSvc();
            // Sends the current process identity's credentials; the endpoint comes from the action
            // string on each call.
            bookmarkSvc.UseDefaultCredentials = true;
            bookmarkSvc.Url = actionString.WebServiceUrl;

            return bookmarkSvc.CallGetBookmarkSvc(actionString.GetArgumentToInvokeGetBookmarcSvc());
        }

        /// <summary>
        /// Example: "x|ABC|y" yields "ABC", while "ABC" or "x||" fail; a null reply throws here and
        /// is caught by the caller's try.
        /// </summary>
        private static bool TryParseBookMark(string bookMarkData, out string bookMark)
        {
            bookMark = string.Empty;

            string[] arr = bookMarkData.Split('|');
            if (arr.Length > 1 && arr[1].Length > 0)
            {
                bookMark = arr[1];
                return true;
            }
            return false;
        }

        public static ATOperationResult<string> CalculateBookMark(int tableNo, string recordId)
        {
            ATOperationResult<string> result = new ATOperationResult<string>();
            // The buffer holds 7 header bytes plus two bytes per character and terminator, so a
            // record id longer than 45 characters overflows it and ends in the catch.
            byte[] id = new byte[100];
            result.AddMessage("START - Calculate BookMark");
            try
            {
                int bookmarkLength = 0;
                int destIndex = 0;
                // Add the first four bytes for the Table ID.
                byte[] tableID = BitConverter.GetBytes(tableNo);
                id[0] = tableID[0];
                id[1] = tableID[1];
                id[2] = tableID[2];
                id[3] = tableID[3];
                destIndex = 4;

                string value = recordId;
                // The terminator's two zero bytes are stripped again by the trailing-zero loop
                // below.
                value += '\0';
                id[destIndex++] = 0x02;
                id[destIndex++] = 0x7B;
                bool containsOnlyDigits = ContainsOnlyDigits(recordId);
                // Example: "1234" writes length byte 0x04, "C001" writes 0xFF.
                if (containsOnlyDigits)
                {
                    id[destIndex++] = Convert.ToByte(recordId.Length);
                }
                else
                {
                    id[destIndex++] = 0xff;
                }
                // Add the Unicode record ID.
                byte[] barry = Encoding.Unicode.GetBytes(value);
                int i = 0;
                for (; i < barry.Length; ++i)
                    id[i + destIndex] = barry[i];
                destIndex += i;
                // Counts the encoded id including terminator plus three marker bytes, before zeros
                // are stripped; "1234" gives 10 + 3 = 13, so the prefix below is 19.
                bookmarkLength += barry.Length + 3;

                id = id.Take(destIndex).ToArray();
                // Drops every trailing zero byte, including the zero high byte of a final ASCII
                // character; "1234" goes from 17 bytes to 14. The 0x02 marker stops the loop
                // before the array empties.
                while (id.Last() == 0)
                {
                    id = id.Take(id.Length - 1).ToArray();

                }

                int length = bookmarkLength + 6;
                // The whole "length;base64" text is percent-escaped, so '+', '/', '=', ';' and any
                // inserted line breaks become escape sequences.
                string bookmark = Uri.EscapeDataString(string.Format("{0};{1}", length.ToString(), Convert.ToBase64String(id, Base64FormattingOptions.InsertLineBreaks)));
                result.AddMessage("SUCCEEDED - calculated BookMark: '" + bookmark + "'");
                result.Success = true;
                result.Data = bookmark;
            }
            catch (Exception exc)
            {
                result.Success = false;
                result.AddMessage(string.Format("Failed to calculate BookMark. Exception: {0}", exc));
            }
            return result;
        }

        private static bool ContainsOnlyDigits(string recordId)
        {
            // Only letters and '-' fail the test, so spaces, dots or an empty id still count as
            // digits; an empty id gives length byte 0.
            char[] charArr = recordId.ToCharArray();
            foreach (char c in charArr)
            {
                if (char.IsLetter(c) || c == '-')
                {
                    return false;
                }
            }
            return true;
        }

    }


}
