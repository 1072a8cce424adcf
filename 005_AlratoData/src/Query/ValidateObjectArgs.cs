/*
 * Event arguments that pair a data object with a flag saying whether it passed validation.
 */
using System;

using DataObjects.NET;

namespace Alrato.Data.Query
{
    public class ValidateObjectArgs : EventArgs
	{
		public ValidateObjectArgs(DataObject _object, bool isValid)
		{
			Object = _object;
			IsValid = isValid;
		}

		public bool IsValid { get; set; }

		public DataObject Object { get; set; }
	}
}
