/*
 * Turns an Android content, document or file Uri into a filesystem path string, or null when it
 * cannot. getPath sorts the Uri by document authority or scheme. It then builds the path directly
 * or asks getDataColumn, which queries the "_data" column through the ContentResolver.
 */
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Net;
using System;

namespace IManager_Native.Droid.Utill
{
    public class GetRealFilePathUtill
    {
        /// <summary>
        /// A document Uri whose authority matches none of the three providers returns null. The
        /// content and file scheme checks are not reached for such a Uri.
        /// </summary>
        public static String getPath(Context context, Android.Net.Uri uri)
        {
            // DocumentProvider
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && DocumentsContract.IsDocumentUri(context, uri))
            {
                if (isExternalStorageDocument(uri))
                {
                    String docId = DocumentsContract.GetDocumentId(uri);
                    // Document ids have the form "type:rest". For example, "primary:DCIM/a.jpg"
                    // gives the type "primary" and the path part "DCIM/a.jpg".
                    String[] split = docId.Split(':');
                    String type = split[0];
                    if ("primary".Equals(type))
                    {
                        // Only the "primary" volume is resolved. Any other volume falls through to
                        // the final null.
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                }
                else if (isDownloadsDocument(uri))
                {
                    String id = DocumentsContract.GetDocumentId(uri);
                    if (id.StartsWith("raw:"))
                    {
                        // A "raw:" id already holds a path. For example, "raw:/storage/x.pdf"
                        // returns "/storage/x.pdf".
                        return id.Substring(4);
                    }
                    Android.Net.Uri contentUri = long.TryParse(id, out long downloadId) ? ContentUris.WithAppendedId(Android.Net.Uri.Parse("content://downloads/public_downloads"), downloadId) : uri;
                    return getDataColumn(context, contentUri, null, null);
                }
                else if (isMediaDocument(uri))
                {
                    String docId = DocumentsContract.GetDocumentId(uri);
                    String[] split = docId.Split(':');
                    String type = split[0];
                    Android.Net.Uri contentUri = null;
                    if ("image".Equals(type))
                    {
                        contentUri = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if ("video".Equals(type))
                    {
                        contentUri = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if ("audio".Equals(type))
                    {
                        contentUri = MediaStore.Audio.Media.ExternalContentUri;
                    }

                    // The selection picks the media row whose _id is the part after the colon. For
                    // example, "image:42" selects row 42 of the images table.
                    String selection = "_id=?";
                    String[] selectionArgs = new String[] { split[1] };
                    return getDataColumn(context, contentUri, selection, selectionArgs);
                }
            }
            // MediaStore (and general)
            else if ("content".Equals(uri.Scheme))
            {
                return getDataColumn(context, uri, null, null);
            }
            // File
            else if ("file".Equals(uri.Scheme))
            {
                return uri.Path;
            }
            return null;
        }

        /// <summary>
        /// Returns the "_data" string from the first row, or null when the query returns no cursor
        /// or no rows. The cursor is closed in every case, including when an exception is thrown.
        /// </summary>
        public static String getDataColumn(Context context, Android.Net.Uri uri, String selection, String[] selectionArgs)
        {
            ICursor cursor = null;
            String column = "_data";
            String[] projection = new String[] { column };
            try
            {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int column_index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(column_index);
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            return null;
        }

        public static bool isExternalStorageDocument(Android.Net.Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        public static bool isDownloadsDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        public static bool isMediaDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }
    }
}
