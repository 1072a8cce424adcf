/*
 * Gives plugins access to sales orders, inheriting all behaviour from the generic document
 * repository over SalesOrder.
 */
using Alrato.Ff.App.Api;
using Alrato.Ff.Core.Entities;

namespace Alrato.Ff.App.Logic.PluginModel
{
    public class SalesOrderRepository : DocumentRepository<ISalesOrder, SalesOrder>, ISalesOrderRepository
    {
        public SalesOrderRepository(PluginBridge bridge) : base(bridge)
        {
        }
    }
}
