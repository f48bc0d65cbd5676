// Backend stand-in: weekly scores, positions and texts computed from the uploaded driving batches.
using System.Globalization;

namespace JaldaVex.Backend;

/// <summary>One vehicle-user's figures for one ISO week (Monday to Sunday, client-local dates).</summary>
public record WeekEntry(long VehicleUserId, double Score, double Km, int Seconds, double Speed, double Acc, double[] Accs, double[] Fuels);

/// <summary>
/// Scores computed from the uploaded batches: a batch scores the weighted mean of its Accs bands
/// (weights DataCollection_Acc_Range1..4_Score); a vehicle-user's week scores the km-weighted mean of
/// its batch scores; positions rank the vehicle-users of a week by score (ties share a rank).
/// </summary>
public static class Statistics
{
    static readonly NumberFormatInfo It = new() { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };

    public static DateTime Monday(DateTime day) => day.Date.AddDays(-(((int)day.DayOfWeek + 6) % 7));

    /// <summary>Monday of the last complete week.</summary>
    public static DateTime LastWeek => Monday(DateTime.Today).AddDays(-7);

    public static string Label(DateTime monday) => monday.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

    static double Band(double[] values, int i) => values != null && i < values.Length && !double.IsNaN(values[i]) ? values[i] : 0;

    public static Dictionary<long, WeekEntry> Week(Store store, DateTime monday)
    {
        var weights = Enumerable.Range(1, 4).Select(n => store.ParamDouble($"DataCollection_Acc_Range{n}_Score")).ToArray();
        var week = new Dictionary<long, WeekEntry>();
        foreach (var group in store.S.Batches.Where(b => Monday(b.TimeStamp.Date) == monday).GroupBy(b => b.VehicleUserId))
        {
            double sum = 0, weightSum = 0, plainSum = 0;
            int scored = 0;
            foreach (var b in group)
            {
                double count = Enumerable.Range(0, 4).Sum(i => Band(b.Accs, i));
                if (count <= 0)
                    continue;
                double score = Enumerable.Range(0, 4).Sum(i => Band(b.Accs, i) * weights[i]) / count;
                sum += score * Math.Max(b.EsimatedKM, 0);
                weightSum += Math.Max(b.EsimatedKM, 0);
                plainSum += score;
                scored++;
            }
            if (scored == 0)
                continue;
            double km = group.Sum(b => b.EsimatedKM);
            int seconds = group.Sum(b => b.DrivingTime);
            week[group.Key] = new WeekEntry(group.Key,
                weightSum > 0 ? sum / weightSum : plainSum / scored,
                km, seconds,
                seconds > 0 ? Math.Round(km / (seconds / 3600.0), 1) : 0,
                Math.Round(group.Average(b => double.IsNaN(b.MaxAccValue) ? 0 : b.MaxAccValue), 3),
                Enumerable.Range(0, 4).Select(i => group.Sum(b => Band(b.Accs, i))).ToArray(),
                Enumerable.Range(0, 3).Select(i => group.Sum(b => Band(b.Fuels, i))).ToArray());
        }
        return week;
    }

    public static int Rank(Dictionary<long, WeekEntry> week, long vehicleUserId) =>
        1 + week.Values.Count(e => e.Score > week[vehicleUserId].Score);

    /// <summary>Entries best first: by score, then by km.</summary>
    public static List<WeekEntry> Ranking(Dictionary<long, WeekEntry> week) =>
        week.Values.OrderByDescending(e => e.Score).ThenByDescending(e => e.Km).ToList();

    public static object Point(string description, IEnumerable<(DateTime Monday, WeekEntry Entry, int Position)> weeks)
    {
        var list = weeks.ToList();
        return new
        {
            Description = description,
            X = list.Select(w => Label(w.Monday)).ToList(),
            Score = list.Select(w => w.Entry.Score).ToList(),
            Position = list.Select(w => (double)w.Position).ToList(),
            Speed = list.Select(w => w.Entry.Speed).ToList(),
            Acc = list.Select(w => w.Entry.Acc).ToList(),
        };
    }

    public static string Summary(DateTime monday, WeekEntry e, int position) =>
        string.Format(It, "Settimana {0:dd/MM}–{1:dd/MM}: {2:N1} km, {3} h {4:00} min di guida, punteggio {5:N0}, posizione {6}.",
            monday, monday.AddDays(6), e.Km, e.Seconds / 3600, e.Seconds / 60 % 60, e.Score, position);

    public static string Suggestion(WeekEntry e) => Array.IndexOf(e.Accs, e.Accs.Max()) switch
    {
        0 => "Complimenti! La tua guida è stata fluida e rilassata: continua così.",
        1 => "Buona guida: mantieni questo stile e anticipa le frenate per migliorare ancora.",
        2 => "Troppe accelerazioni sportive: accelera in modo più graduale e anticipa le frenate.",
        _ => "Attenzione: la tua guida è risultata pericolosa. Evita accelerazioni e frenate brusche.",
    };

    public static string Fuel(WeekEntry e) => e.Fuels.Sum() <= 0 ? null : Array.IndexOf(e.Fuels, e.Fuels.Max()) switch
    {
        0 => "Consumi ottimali: il tuo stile di guida ti fa risparmiare carburante.",
        1 => "Consumi nella media: una guida più fluida ti farebbe risparmiare.",
        _ => "Consumi elevati: accelerazioni e frenate brusche fanno salire i consumi.",
    };
}
