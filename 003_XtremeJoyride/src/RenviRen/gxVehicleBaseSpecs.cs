/*
 * A vehicle's base ratings and price. The constructor sets every field but Type, which stays 0
 * until something assigns it.
 */
namespace RenviRen
{
    public struct gxVehicleBaseSpecs
    {
        public int Speed;
        public int Control;
        public int Strength;
        public int Power;   // NitroRating
        public int Jump;
        public int Price;
        public int Type;

        public gxVehicleBaseSpecs(int speed, int control, int strength, int power, int jump, int price)
        {
            Speed = speed;
            Control = control;
            Strength = strength;
            Power = power;
            Jump = jump;
            Price = price;
        }
    }
}
