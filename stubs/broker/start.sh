#!/bin/bash
# Starts Debian's ActiveMQ as the broker for a trial run: STOMP on 127.0.0.1:61613,
# data in a temporary folder. Written for this project; it stands in for the platform's broker.
set -e

answers() { (exec 3<>/dev/tcp/127.0.0.1/61613) 2>/dev/null; }

if answers; then
    echo "broker already answers on 127.0.0.1:61613"
    exit 0
fi

if [ ! -f /usr/share/activemq/bin/activemq.jar ]; then
    apt-get install -y activemq || { apt-get update && apt-get install -y activemq; }
fi

dir=$(mktemp -d)
mkdir "$dir/data"
cat > "$dir/log4j.properties" <<LOG
log4j.rootLogger=INFO, out
log4j.appender.out=org.apache.log4j.ConsoleAppender
log4j.appender.out.layout=org.apache.log4j.PatternLayout
log4j.appender.out.layout.ConversionPattern=%d | %-5p | %m%n
LOG
cat > "$dir/activemq.xml" <<XML
<beans xmlns="http://www.springframework.org/schema/beans"
  xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"
  xsi:schemaLocation="http://www.springframework.org/schema/beans http://www.springframework.org/schema/beans/spring-beans-2.0.xsd
  http://activemq.apache.org/schema/core http://activemq.apache.org/schema/core/activemq-core.xsd">
    <broker xmlns="http://activemq.apache.org/schema/core" useJmx="false" brokerName="localhost" dataDirectory="$dir/data">
        <transportConnectors>
            <transportConnector name="stomp" uri="stomp://127.0.0.1:61613"/>
        </transportConnectors>
    </broker>
</beans>
XML

java -Dactivemq.home=/usr/share/activemq -Dactivemq.base="$dir" \
     -Dactivemq.conf="$dir" -Dactivemq.data="$dir/data" \
     -Dlog4j.configuration="file:$dir/log4j.properties" \
     -jar /usr/share/activemq/bin/activemq.jar start "xbean:file:$dir/activemq.xml" \
     > "$dir/activemq.log" 2>&1 &
echo "broker pid $!, log: $dir/activemq.log"

for i in $(seq 90); do
    if answers; then
        echo "broker answers on 127.0.0.1:61613"
        exit 0
    fi
    sleep 1
done
echo "broker did not answer on 127.0.0.1:61613 within 90 s; see $dir/activemq.log" >&2
exit 1
