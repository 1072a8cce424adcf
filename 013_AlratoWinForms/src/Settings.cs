/*
 * Holds process-wide static state for the forms layer: a default Session that controls such as the
 * grid use when they have none of their own, a session factory delegate and a UI thread reference
 * kept for other code to read. It also relays errors through the GeneralError event, which the
 * grid raises when a paste fails. GetTempFileName builds a free file name in the temp folder.
 */
using System;
using DataObjects.NET;
using System.Windows.Forms;
using System.IO;
using Alrato.Data.Exceptions;
using Alrato.Data.Entities;
using System.Threading;

namespace Alrato.WinForms
{
    public class Settings
    {
        public delegate Session GetSessionHandler();
        private static Session _Session;
        private static GetSessionHandler getSession;
        private static Thread uiThread;

        public static Session Session
        {
            get
            {
                return _Session;
            }
            set
            {
                _Session = value;
            }
        }
        public static GetSessionHandler GetSession
        {
            get
            {
                return getSession;
            }
            set
            {
                getSession = value;
            }
        }

        public static Thread UIThread
        {
            get { return uiThread; }
            set { uiThread = value; }
        }

        private static Alrato.Data.Exceptions.ExceptionEventHandler _GeneralError;
        public static event Alrato.Data.Exceptions.ExceptionEventHandler GeneralError
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                Settings._GeneralError += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                Settings._GeneralError -= value;
            }
        }

        public static void InvokeGeneralError(object sender, ExceptionEventArgs args)
        {
            // With no subscribers the error is dropped silently.
            if (Settings._GeneralError != null)
            {
                Settings._GeneralError(sender, args);
            }
        }

        /// <summary>
        /// Given a filename and extention it will return the full path to a tempfile that has that name.
        /// if the filename exists the it will add a numeric suffix "(...)001.(extention)" where ... will be referred to 
        /// as the ref: 001, 002, 003....999.
        /// </summary>
        /// <param name="filename">The filename without extention</param>
        /// <param name="ext">The extention without the dot</param>
        public static string GetTempFileName(string filename, string ext)
        {
            //Removes invalid chars
            char[] arr = Path.GetInvalidFileNameChars();
            // Removes every invalid file-name character one at a time, so "a/b" becomes "ab".
            int i = filename.IndexOfAny(arr);
            while (i >= 0)
            {
                filename = filename.Remove(i, 1);
                i = filename.IndexOfAny(arr);
            }

            // If the plain name is taken, the code counts up from 1 with a three-digit suffix
            // until a free name is found. With ab.txt and ab001.txt present, the result is
            // ab002.txt. The name is only checked, never created.
            if (File.Exists(
                Path.GetFullPath(Path.GetTempPath() + "\\" + filename + "." + ext)))
            {
                //filen eksisterer så tæl op		
                int j = 1;
                while (File.Exists(Path.GetFullPath(Path.GetTempPath() + "\\" + filename + j.ToString("000") + "." + ext)))
                {
                    j++;
                }

                return Path.GetFullPath(Path.GetTempPath() + "\\" + filename + j.ToString("000") + "." + ext);
            }
            else
            {
                return Path.GetFullPath(Path.GetTempPath() + "\\" + filename + "." + ext);
            }
        }
    }
}
