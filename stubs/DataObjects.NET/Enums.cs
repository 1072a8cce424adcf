// Part of the stand-in for DataObjects.NET: the option and mode enumerations of domains, sessions, transactions and queries.
using System;

namespace DataObjects.NET
{
	/// <summary>How a block of work joins or opens a transaction.</summary>
	[Flags]
	public enum TransactionMode
	{
		Default = 0,
		TransactionRequired = 0x1,
		Requires = TransactionRequired,
		Required = TransactionRequired,
		TransactionOpenIfNone = TransactionRequired,
		Inherits = TransactionRequired,
		New = 0x2,
		Separate = New,
		IsolatedTransaction = New,
		NewLocks = 0x4,
		SupressTransaction = 0x8,
		Leave = SupressTransaction,
		Disabled = 0x10,
		None = Disabled,
		Off = Disabled,
		Neutral = Disabled,
		Weak = Disabled,
		External = 0x20,
		NonIsolatedTransaction = 0x40,
		ReadCommitted = 0x100,
		Serializable = 0x200,
		Update = 0x400,
		AutoCommitOnDispose = 0x800
	}

	[Flags]
	public enum DomainSecurityMode
	{
		None = 0, ObjectSecurity = 1, OperationSecurity = 2, ProtectNewObjects = 4, ProtectedByDefault = 8
	}

	[Flags]
	public enum SessionSecurityOptions
	{
		None = 0, CheckConnectionState = 1, RequireExplicitLogin = 2, VerifyPermissions = 4, ItemSecurityDisable = 8,
		DenyUnknownMembers = 0x10, CacheEntireSecurityScope = 0x20
	}

	[Flags]
	public enum DomainDatabaseOptions
	{
		None = 0, NamesDefaultToLower = 1, ColumnsWithAnsiStrings = 2, PrimaryKeyAsPrimaryIndex = 4,
		MayUsePrivateStructure = 8, Upgrade = 0x10, DetermineTablesWithOneQuery = 0x20
	}

	public enum DomainUpdateMode
	{
		None = 0, Regular, AlterSchemaDeleteIncompatible, RecreateMappingSchema, UpdateSchema
	}

	public enum DataObjectState
	{
		New = 0, Created, Persisted, Modified, Removed
	}

	[Flags]
	public enum QueryOptions
	{
		Default = 0, SyncIndexes = 1, ForExport = 2, CreateBulk = 4, EvaluateAll = 8
	}

	[Flags]
	public enum TrackingOptions
	{
		None = 0, Created = 1, Changed = 2, Removed = 4, All = 7
	}
}
