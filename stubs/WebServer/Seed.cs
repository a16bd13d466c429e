// Stand-in for the company's web server and its database: the schedule data it is seeded with
// (seed.json: the customers it starts with, vehicles, drivers, and the routes between the app's area ids with their daily
// departures and fares).
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json;

namespace WebServer
{
    public class Seed
    {
        public List<Server.Customer> Customers;
        public List<Kendaraan> Vehicles;
        public List<Driver> Drivers;
        public List<Route> Routes;

        public class Kendaraan
        {
            public string ID_Vehicle;
            public string ID_Vehicle_Type;
            public string Vehicle;
            public string PlatNo;
            public int Seats;
        }

        public class Driver
        {
            public string ID_Driver;
            public string Nama;
        }

        public class Route
        {
            public string ID_From;
            public string ID_To;
            public double Tarif;
            public double TarifNormal;
            public List<Departure> Departures;
        }

        /// <summary>
        /// A departure that runs every day at Jam (HH:mm); with a date it is one
        /// Id_RS_Detail_Item, "ID-yyyyMMdd".
        /// </summary>
        public class Departure
        {
            public string ID;
            public string Jam;
            public string ID_Vehicle;
            public string ID_Driver;
        }

        public static Seed Load(string path)
        {
            return JsonConvert.DeserializeObject<Seed>(File.ReadAllText(path));
        }
    }
}
