// Usage: Example <key> <bigid> <value> <unit from> <unit to> <graph>
// The conversion asks the semantic service: set UMKB_BASE_URL to the stand-in's address first.
using System;
using UMKBUtils;

using var crypto = new BigIdCryptography(args[0]);
string text = crypto.Encrypt(args[1]);
Console.WriteLine($"BigId {args[1]} encrypted: {text}, decrypted: {crypto.Decrypt(text)}");
var ids = Converter.FromBigId(args[1]);
Console.WriteLine($"library {ids.lib}, id {ids.id}");
double? result = Measurements.Convert(double.Parse(args[2]), uint.Parse(args[3]), uint.Parse(args[4]), args[5]);
Console.WriteLine($"{args[2]} of {args[3]} = {(result?.ToString() ?? "no conversion")} of {args[4]}");
