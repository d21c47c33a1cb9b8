/*
 * Names a biller category by its Name and integer Id.
 */
namespace Module.Biller.Models
{
    public class BillerType
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }
}
