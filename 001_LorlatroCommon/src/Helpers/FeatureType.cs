/*
 * Kinds of feature, numbered contiguously from 1 to 12; the default value 0 has no name.
 */
namespace Lorlatro.Common.Helpers
{
    public enum FeatureType
    {
        WhatsNew = 1,
        WhatSurgeonsAreTalkingAbout,
        WhatSurgeonsAreSearchingFor,
        SOSResearch,
        SOSTestimonial,
        OITestimonial,
        Latest,
        Animated,
        Upcoming,
        Banner,
        Featured = 11,
        IncrediblyEasyMoment = 12
    }
}
