/*
 * Each test builds its own DataDomain, a new Firebird file in a temp folder, and a session on it,
 * stores items through AddItems (names a, b, c… with numbers 1, 2, 3…), and then drives
 * Alrato.Data's queries, navigators or event service against them. Stored variants are created as
 * persistent objects inside ExecTransactionally, while in-memory variants are constructed directly
 * on the session. Disposing the domain deletes the folder, so no test sees another's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrato.Data;
using Alrato.Data.Query;
using Alrato.Data.Services;
using DataObjects.NET;
using Xunit;
using StoredQuery = Alrato.Data.Entities.Query;
using StoredGroup = Alrato.Data.Entities.QueryConditionGroup;
using StoredNavigator = Alrato.Data.Entities.QueryNavigator;

namespace Alrato.Tests.Data
{
	public class QueryTests
	{
		/// <summary>
		/// Runs twice: true builds the query as a persistent StoredQuery created in a transaction,
		/// false as an in-memory Alrato.Data.Query.Query; both must give the same OQL and matches.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void QueryWithFieldConditionsAndGroupBuildsOqlAndFindsMatches(bool stored)
		{
			using (var data = new DataDomain())
			using (Session session = data.Domain.CreateSession())
			{
				data.AddItems(session, 5);
				IQuery query = null;
				if (stored)
					session.ExecTransactionally(delegate { query = session.CreateObject<StoredQuery>(typeof(DataItem)); });
				else
					query = new Alrato.Data.Query.Query(session, typeof(DataItem));

				// Number > 2 and (Name = "c" or Name = "e" or Name = "a")
				var number = query.AddCondition<IQueryFieldCondition>("Number", Operator.GreaterThan, 2);
				var group = query.AddCondition<IQueryConditionGroup>(QueryConditionGroupMode.AtLeastOne);
				// The group's AddCondition is called through its concrete type, which differs
				// between the two variants, so the cast follows stored.
				Func<string, IQueryFieldCondition> addName = name => stored
					? ((StoredGroup)group).AddCondition<IQueryFieldCondition>("Name", Operator.Equal, name)
					: ((Alrato.Data.Query.QueryConditionGroup)group).AddCondition<IQueryFieldCondition>("Name", Operator.Equal, name);
				var c = addName("c");
				var e = addName("e");
				var a = addName("a");

				// Each parameter is named @val plus its condition's ID, so the expected text is
				// built from the IDs; the AtLeastOne group joins its conditions with "or".
				Assert.Equal("Select distinct DataItem as $query_object Where ({$query_object.Number} > @val" + number.ID + ")"
					+ " And ( ({$query_object.Name} = @val" + c.ID + ") or ({$query_object.Name} = @val" + e.ID + ")"
					+ " or ({$query_object.Name} = @val" + a.ID + "))", query.GetOQLString(null, null));
				QueryResult result = query.Execute();
				// Items a to e are numbered 1 to 5: Number > 2 keeps c, d and e, and the name
				// group then keeps c and e; a matches a name but fails the number test.
				Assert.Equal(new[] { "c", "e" }, result.Cast<DataItem>().Select(i => i.Name).OrderBy(n => n));
			}
		}

		[Fact]
		public void StoredFieldConditionTakesItsFieldsTypeAndLikeMatchesInMemory()
		{
			using (var data = new DataDomain())
			using (Session session = data.Domain.CreateSession())
			{
				data.AddItems(session, 3);
				StoredQuery query = null;
				session.ExecTransactionally(delegate { query = session.CreateObject<StoredQuery>(typeof(DataItem)); });
				// The value is given as the string "1", and the condition is expected to hold it
				// as the int 1, the type of the Number field.
				var number = query.AddCondition<IQueryFieldCondition>("Number", Operator.GreaterThan, "1");
				Assert.Equal(1, number.Value);
				query.AddCondition<IQueryFieldCondition>("Name", Operator.Like, "C%");
				var items = session.CreateQuery("Select DataItem").Execute().Cast<DataItem>();
				// Number > 1 keeps b and c, and Like "C%" keeps only c, so the in-memory Validates
				// is expected to match the pattern regardless of case.
				Assert.Equal(new[] { "c" }, items.Where(query.Validates).Select(i => i.Name));
			}
		}

		[Fact]
		public void NavigatorPagesThroughSortedResult()
		{
			using (var data = new DataDomain())
			using (Session session = data.Domain.CreateSession())
			{
				data.AddItems(session, 5);
				var navigator = new QueryNavigator(session, typeof(DataItem));
				navigator.PagingEnabled = true;
				navigator.PageSize = 2;
				navigator.SortByColumns(new SortedColumn("Number", SortDirection.Descending));
				navigator.RunQuery();

				// Five items at two per page give three pages: 5 and 4, then 3 and 2, then 1
				// alone.
				Assert.Equal(3, navigator.PageCount);
				Assert.Equal(new[] { 5, 4 }, navigator.GetCurrentPage().Cast<DataItem>().Select(i => i.Number));
				navigator.NextPage();
				Assert.Equal(new[] { 3, 2 }, navigator.GetCurrentPage().Cast<DataItem>().Select(i => i.Number));
				navigator.LastPage();
				Assert.Equal(new[] { 1 }, navigator.GetCurrentPage().Cast<DataItem>().Select(i => i.Number));
				Assert.Equal(1, ((DataItem)navigator.SelectLastObject()).Number);
			}
		}

		[Fact]
		public void NavigatorsGiveAnEmptyPageForAnEmptyResult()
		{
			using (var data = new DataDomain())
			using (Session session = data.Domain.CreateSession())
			{
				// No items were added, so both navigator kinds run on an empty result with paging
				// off.
				var navigator = new QueryNavigator(session, typeof(DataItem));
				navigator.PagingEnabled = false;
				navigator.RunQuery();
				Assert.Empty(navigator.GetCurrentPage());

				StoredNavigator stored = null;
				session.ExecTransactionally(delegate { stored = session.CreateObject<StoredNavigator>(typeof(DataItem)); });
				stored.PagingEnabled = false;
				stored.RunQuery();
				Assert.Empty(stored.GetCurrentPage());
			}
		}

		[Fact]
		public void EventServiceReportsCommittedBatchAndNothingForRollback()
		{
			using (var data = new DataDomain())
			using (Session session = data.Domain.CreateSession())
			{
				data.AddItems(session, 1);
				DataItem existing = (DataItem)session.CreateQuery("Select DataItem").Execute()[0];
				var batches = new List<BatchEventsArgs>();
				// AfterChanges is static, shared by every session, so only this session's batches
				// are kept; the handler is removed in finally.
				BatchEventsHandler handler = delegate(BatchEventsArgs e) { if (e.Session == session) batches.Add(e); };
				EventService.AfterChanges += handler;
				try
				{
					DataItem created = null;
					// One explicit transaction holds the create and the change, so a single batch
					// with both events is expected.
					TransactionController tc = session.CreateTransactionController(TransactionMode.TransactionRequired);
					created = session.CreateObject<DataItem>("x", 10);
					existing.Number = 11;
					tc.Commit();

					Assert.Single(batches);
					// Events are compared as sorted "type:id" strings, so their order in the batch
					// does not matter.
					Assert.Equal(
						new[] { (int)ChangeType.Create + ":" + created.ID, (int)ChangeType.Change + ":" + existing.ID }.OrderBy(s => s),
						batches[0].Events.Cast<ChangeEventArgs>().Select(ev => (int)ev.ChangeType + ":" + ev.DataObjectID).OrderBy(s => s));

					batches.Clear();
					tc = session.CreateTransactionController(TransactionMode.TransactionRequired);
					session.CreateObject<DataItem>("y", 12);
					existing.Number = 12;
					// A rolled-back transaction is expected to raise no batch at all.
					tc.Rollback();

					Assert.Empty(batches);
				}
				finally
				{
					EventService.AfterChanges -= handler;
				}
			}
		}
	}
}
