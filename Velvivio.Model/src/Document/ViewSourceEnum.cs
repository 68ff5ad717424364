/*
 * Source of a document view: Activity, Planning or Other. Zero is Activity.
 */
namespace Velvivio.Model.Document
{
    public enum ViewSourceEnum
    {
        Activity = 0,
        Planning = 1, 
        Other = 2
    }
}
