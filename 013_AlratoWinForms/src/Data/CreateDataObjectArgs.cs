/*
 * Event data for creating a business object for a grid row: the object type, row and session are
 * fixed at construction, and only DataObject can be filled in by a handler.
 */
using System;
using DataObjects.NET;
using Infragistics.Win.UltraWinDataSource;

namespace Alrato.WinForms.Data
{
	public class CreateDataObjectArgs : EventArgs
	{
		private readonly Type objectType;
		private DataObject dataObject;
		private readonly UltraDataRow dataRow;
		private readonly Session session;

		public Type ObjectType
		{
			get { return objectType; }
		}

		public DataObject DataObject
		{
			get { return dataObject; }
			// The constructor never sets this, so it stays null until a handler assigns it.
			set { dataObject = value; }
		}

		public UltraDataRow DataRow
		{
			get { return dataRow; }
		}

		public Session Session
		{
			get { return session; }
		}

		public CreateDataObjectArgs(Type objectType, UltraDataRow dataRow, Session session)
		{
			this.objectType = objectType;
			this.dataRow = dataRow;
			this.session = session;
		}
	}
}
