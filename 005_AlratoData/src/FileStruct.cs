/*
 * Serializable value that pairs a file name with its byte content. Copying the struct copies only
 * the array reference, so the copies share the same bytes.
 */
using System;

using DataObjects.NET;
using DataObjects.NET.Attributes;

namespace Alrato.Data
{
	[Serializable()]
	public struct FileStruct
	{
		private byte[] content;
		private string fileName;

		public FileStruct(string fileName, byte[] content)
		{
            this.fileName = fileName;
			this.content = content;
		}

		public byte[] Content
		{
			get { return content; }
			set { content = value; }
		}

		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}
	}
}
