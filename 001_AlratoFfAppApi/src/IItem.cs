/*
 * A line of an items document that knows its owner and its index and holds editable product, unit,
 * quantity and description data.
 */
namespace Alrato.Ff.App.Api
{
    public interface IItem
    {
        IItemsDocument Document {get;}
            
        int Index {get;}

        string ProductCode {get;set;}

        string UnitCode {get;set;}
            
        decimal Quantity {get;set;}
            
        string Description {get;set;}

        string DescriptionHtml {get;set;}
    }
}
