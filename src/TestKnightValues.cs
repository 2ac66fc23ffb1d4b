/*
 * Measures how luck is spread across random knights. _Ready builds 1000 batches of 10000 knights,
 * sorts each by ascending luck and sums the mean luck over ten fixed index windows, then prints
 * each window's average across batches. _Process can print 100-knight slices, four frames apart,
 * once showLuckValue is set.
 */
using Godot;
using System;
using Classes;
using System.Collections.Generic;

public class TestKnightValues : Node
{
    private List<Knight> knights;
    int knightNumber = 10000;
    private bool showLuckValue = false;
    private int knightIndex = 0;
    private int printTime = 0;
    double[] averages;

    public override void _Ready()
    {
        averages = new double[10];

        // The windows overlap and narrow toward the luckiest knights at the end of the sorted
        // list; tier 10, for example, averages indexes 9980 to 9999, which is 20 knights.
        for(int i = 0; i < 1000; i++)
        {
            RegenerateKnights();
            averages[0] += CalculateAverage(0, 9000);
            averages[1] += CalculateAverage(7500, 8500);
            averages[2] += CalculateAverage(8750, 9250);
            averages[3] += CalculateAverage(9350, 9650);
            averages[4] += CalculateAverage(9700, 9900);
            averages[5] += CalculateAverage(9850, 9950);
            averages[6] += CalculateAverage(9925, 9975);
            averages[7] += CalculateAverage(9960, 9990);
            averages[8] += CalculateAverage(9975, 9995);
            averages[9] += CalculateAverage(9980, 10000);
        }

        for(int i = 0; i < 10; i++)
        {
            averages[i] /= 1000d;
            GD.Print("Average value for tier " + (i+1).ToString() + " = " + averages[i].ToString());
        }
    }

    private void RegenerateKnights()
    {
        knights = new List<Knight>();

        for (int i = 0; i < knightNumber; i++)
        {
            knights.Add(new Knight(true));
        }

        knights.Sort(new CompareKnightByLuckAsc());
    }

    private void ShowLuckValues()
    {
        knightIndex = 0;
        showLuckValue = true;
    }

    private void CalculateAverage()
    {
        double sum = 0;

        for(int i = 0; i < knightNumber; i++)
        {
            sum += knights[i].LuckValue;
        }
        
        sum /= knightNumber;

        GD.Print("Total Average luck value :" + sum.ToString());
    }

    private double CalculateAverage(int min, int max, bool showResult = false)
    {
        // An empty or out-of-range window returns 0, which is still added into a tier's sum.
        if(min >= max || min < 0 || max > knightNumber)
        {
            return 0;
        }

        double sum = 0;

        for (int i = min; i < max; i++)
        {
            sum += knights[i].LuckValue;
        }

        // Divides by the window size, max - min.
        sum /= max - min;

        if(showResult)
        {
            GD.Print("Average luck value between " + min.ToString() + " and " + max.ToString() + " :" + sum.ToString());
        }

        return sum;
    }

    public override void _Process(float delta)
    {
        printTime++;
        // printTime resets at 4, so one slice prints every fourth frame; 100 slices of 100 cover
        // all 10000 knights, and then printing stops.
        if(printTime > 3)
        {
            printTime = 0;
            if (showLuckValue && knightIndex < 100)
            {
                CalculateAverage(knightIndex * 100, (knightIndex + 1) * 100, true);

                knightIndex++;
            }
            else
            {
                showLuckValue = false;
            }
        }
    }
}
