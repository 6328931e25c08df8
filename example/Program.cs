using System;
using System.Data;
using MIROLIX.Core.Business;
using MIROLIX.Core.Entities;

// Ejemplo: crea un país, una región, una provincia y dos comunas a través de la capa de negocio,
// lista las comunas de la región e intenta borrar el país, que aún tiene regiones.
string suffix = DateTime.Now.ToString("HHmmss");

var countries = new Country();
CoreCountry country = countries.Insert(new CoreCountry { Code = "CL" + suffix, Name = "Chile", IsEnabled = true });
if (country == null)
{
    Console.WriteLine("No se pudo crear el país: " + countries.Result.Message);
    return 1;
}
Console.WriteLine($"País creado: {country.Name} ({country.Code}) {country.Id}");

CoreRegion region = new Region().Insert(new CoreRegion { IdCountry = country.Id, Code = "V" + suffix, Name = "Valparaíso" });
CoreProvince province = new Province().Insert(new CoreProvince { IdRegion = region.Id, Name = "Quillota" });
var districts = new District();
districts.Insert(new CoreDistrict { IdProvince = province.Id, Name = "Limache" });
districts.Insert(new CoreDistrict { IdProvince = province.Id, Name = "Olmué" });

Console.WriteLine($"Comunas de la región {region.Name}:");
foreach (DataRow row in districts.SelectByRegion(region.Id).Rows)
    Console.WriteLine($"  {row["Name"]} (provincia {row["ProvinceName"]})");

bool deleted = countries.Delete(country.Id);
Console.WriteLine(deleted ? "País borrado." : "No se borró el país: " + countries.Result.Message);
return 0;
